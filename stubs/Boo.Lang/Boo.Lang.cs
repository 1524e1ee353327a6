// Stand-in for the Boo runtime (Boo.Lang), which no registry serves: the members the scripts call.
namespace Boo.Lang
{
	/// <summary>Something that can be called with a list of arguments.</summary>
	public interface ICallable
	{
		object Call(object[] args);
	}
}
