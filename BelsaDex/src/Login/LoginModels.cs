namespace BelsaDex.Login
{
	public class RegisterBindingModel
	{
		public string PhoneNumber { get; set; }
		public string Email { get; set; }
		public string Password { get; set; }
		public string ConfirmPassword { get; set; }
		public bool EnableSms { get; set; }
	}

	public class ChangePasswordBindingModel
	{
		public string OldPassword { get; set; }
		public string NewPassword { get; set; }
		public string ConfirmPassword { get; set; }
	}

	/// <summary>
	/// New tokens issued once the password has changed.
	/// </summary>
	public class ChangePasswordResponseModel : ModelBase
	{
		public string AccessToken { get; set; }
		public string RefreshToken { get; set; }
	}

	public class ForgotPasswordModel : ModelBase
	{
		public string Email { get; set; }
	}

	/// <summary>
	/// ReturnToken is the rt value of the reset link sent by email.
	/// </summary>
	public class ResetPasswordModel : ModelBase
	{
		public string Email { get; set; }
		public string NewPassword { get; set; }
		public string ConfirmPassword { get; set; }
		public string ReturnToken { get; set; }
	}
}
