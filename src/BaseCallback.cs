using System;

/// <summary>
/// An IBaseCallback that runs an Action.
/// </summary>
public class BaseCallback : IBaseCallback
{
	private readonly Action m_action;

	public BaseCallback(Action action)
	{
		m_action = action;
	}

	public void Run()
	{
		if (m_action != null)
			m_action();
	}
}
