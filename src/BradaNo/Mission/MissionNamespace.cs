// Overseer imports BradaNo.Mission; the mission types themselves are global.
namespace BradaNo.Mission
{
}
