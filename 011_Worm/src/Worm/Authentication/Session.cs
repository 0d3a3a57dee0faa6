using System;
using System.Linq;

namespace Worm.Authentication {
	/// <summary>
	/// A logged user's row in the sessions table (one per running program), and the logged user of
	/// this program. MaxSessions limits the sessions of ProductId open at once.
	/// </summary>
	[DbTable("Session")]
	public class Session : DbObject<Session> {
		[DbField("ProductId")]
		private int _productId;

		public static IUser LoggedUser { get; private set; }
		public static Session Current { get; private set; }
		public static bool IsUserLogged => LoggedUser != null;
		public static int MaxSessions { get; set; } = int.MaxValue;
		public static int ProductId { get; set; }

		public static event EventHandler UserLoggedOn;

		static Session() {
			Factory.Terminating += (s, e) => Drop();
		}

		[DbField(FieldFlags.Indexed)]
		public int UserId { get; set; }

		[DbField(100)]
		public string MachineName { get; set; }

		[DbField(100)]
		public string WorkstationId { get; set; }

		[DbField]
		public DateTime Created { get; set; }

		public IUser User { get; private set; }

		/// <summary>Opens a session row for the user and makes it the logged user; refused when MaxSessions are open.</summary>
		public static Result Create(IUser user) {
			var result = new Result();
			try {
				int productId = ProductId;
				Where(s => s.UserId == user.Id && s.MachineName == Environment.MachineName && s._productId == productId).Delete();
				if (Where(s => s._productId == productId).Count() >= MaxSessions)
					return result.AddError("Session", string.Format(Resource.Strings.MaxSessionsReached, MaxSessions));
				var session = new Session {
					UserId = user.Id, _productId = productId, MachineName = Environment.MachineName,
					WorkstationId = Factory.WorkstationId, Created = DateTime.Now, User = user
				};
				result.Append(session.Save());
				if (result.Fail)
					return result;
				Current = session;
				Factory.SessionId = session.Id.ToString();
				return result.Append(LogIn(user));
			}
			catch (Exception ex) {
				return result.AddError(ex);
			}
		}

		/// <summary>
		/// Refused when more than MaxSessions of ProductId are open with the current one: for a limit set after Create
		/// opened it (the licence's seat count at login).
		/// </summary>
		public static Result CheckMaxSessions() {
			int productId = ProductId;
			var result = new Result();
			if (Where(s => s._productId == productId).Count() > MaxSessions)
				result.AddError("Session", string.Format(Resource.Strings.MaxSessionsReached, MaxSessions));
			return result;
		}

		/// <summary>Makes the user the logged user without a session row.</summary>
		internal static Result LogIn(IUser user) {
			LoggedUser = user;
			UserLoggedOn?.Invoke(user, EventArgs.Empty);
			return new Result();
		}

		/// <summary>Deletes the current session row and logs the user off.</summary>
		public static void Drop() {
			Session current = Current;
			Current = null;
			LoggedUser = null;
			Factory.SessionId = null;
			current?.Delete();
		}
	}
}
