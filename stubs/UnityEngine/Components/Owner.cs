// Stand-in only (no Unity counterpart): lets a component tell its own runtime state from state that Object.Instantiate's field copy shares with the original.
namespace UnityEngine
{
	// A component marks itself in its constructor; a clone made by MemberwiseClone keeps the original's mark,
	// so Mine answers false once for it and the component makes its runtime state (listeners, parameters) fresh, as Unity does.
	internal sealed class Owner
	{
		readonly object m_Of;
		public Owner(object of) { m_Of = of; }
		public static bool Mine(ref Owner mark, object self)
		{
			if (mark != null && ReferenceEquals(mark.m_Of, self)) return true;
			mark = new Owner(self);
			return false;
		}
	}
}
