/*
 * Carries the typed credentials to LoginAttempt handlers, which write back success, a message and
 * a Result for the window.
 */
using System;
using Worm.Authentication;

namespace Worm.Ui.Usability.Forms
{
	public class LoginEventArgs : EventArgs
	{
		public LoginEventArgs(string loginName, string password)
		{
			LoginName = loginName;
			Password = password;
		}
		public string LoginName { get; internal set; }
		public string Password { get; internal set; }
		public bool LoginSucceed;
		public string Message;
		public Result Result;
	}
}
