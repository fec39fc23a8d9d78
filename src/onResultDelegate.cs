/// <summary>
/// Handler of a request's raw answer (the body, or "" when there is none); it reports through cb.
/// </summary>
public delegate void onResultDelegate(string text, onResultRequest cb);
