/// <summary>
/// A piece of work queued from any thread to run on the main thread (see RalrezoRequestMgr).
/// </summary>
public interface IBaseCallback
{
	void Run();
}
