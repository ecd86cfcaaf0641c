/*
 * Button contract exposing pressed, released and held state, an update step returning a bool, a
 * reset, and conversion to an InputBinding.
 */
using System.Resources;
using System.Xml.Serialization;
using System.Linq.Expressions;

namespace BradaNo.Tools.Input
{
	public interface IButton
	{
		bool Pressed { get; }

		bool Released { get; }

		bool IsDown { get; }

		bool UpdateButton();

		void Reset();

		InputBinding ToBinding();

	}
}
