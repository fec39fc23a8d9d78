/// <summary>
/// A call with no arguments and no result (Common.functionWithDelay, lesson callbacks).
/// </summary>
public delegate void SimpleFunction();
