namespace Belsadex.Bravetor.OnBoarding
{
	/// <summary>
	/// Input errors found on the device, before anything is sent to the server.
	/// </summary>
	public enum AppCode
	{
		EMPTY_EMAIL,
		EMAIL_NOT_VALID,
		EMPTY_PASSWORD,
		PASSWORD_NOT_VALID
	}
}
