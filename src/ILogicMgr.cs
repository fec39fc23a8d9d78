/// <summary>
/// Base of the plain (non-MonoBehaviour) managers that AppMgr builds on first use: AppMgr calls
/// Start once, then Update every frame.
/// </summary>
public abstract class ILogicMgr
{
	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}
}
