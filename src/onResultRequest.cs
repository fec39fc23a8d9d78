/// <summary>
/// Answer of a server request: success, the response text and the server's error codes.
/// </summary>
public delegate void onResultRequest(bool success, string txt, int[] errors);
