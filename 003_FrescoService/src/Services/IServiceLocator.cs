/*
 * Declares a generic lookup that returns services of a requested type as an array.
 */
using FrescoService.Data;

namespace FrescoService.Services
{
	public interface IServiceLocator
	{
		T[] GetService<T>();
	}
}
