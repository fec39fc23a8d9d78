/*
 * Holds one request's outcome: web request, message, success flag, error codes, raw bytes. The
 * three-argument constructor leaves webRequest and data null; the default leaves ErrorCodes null.
 */
using System.Net;

public class RalrezoRequestState
{
    // Reuqest State variables
    public WebRequest webRequest;
    public string Message;
    public bool Result;
    public int[] ErrorCodes;
    public byte[] data;
    
    

    public RalrezoRequestState()
    {
        webRequest = null;
        Message = string.Empty;
        Result = false;
    }

    public RalrezoRequestState(bool result, string txt, int[] errorCodes)
    {
        Message = txt;
        Result = result;
        ErrorCodes = errorCodes;
    }
    
    
}
