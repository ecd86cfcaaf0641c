/*
 * Base for the toggled setting types, each a value paired with an enabled flag; the non-generic
 * base lets code refer to any of them without naming T.
 */
namespace BradaNo.Tools
{
	public abstract class ToggledValue
	{
		protected ToggledValue()
		{
		}
	}

    public abstract class ToggledValue<T> : ToggledValue
    {
        public bool enabled;
        public T value;

        public ToggledValue(bool enabled = false) : this(default(T), enabled)
        {
        }

        public ToggledValue(T value, bool enabled = false)
		{
			this.value = value;
			this.enabled = enabled;
		}
    }
}
