/*
 * Plain resolvable contract used to test each lifetime and form.
 */
using PRILEVIA.Define.Services;

namespace PRILEVIA.Tests;

public interface ITransientService : IResolvableObject
{
}
