/*
 * Single-method contract for types that can be reset through Reset.
 */
using System.Resources;
using System.Xml.Serialization;
using System.Linq.Expressions;

namespace BradaNo.Tools
{
	public interface IResetable
	{
		void Reset();

	}
}
