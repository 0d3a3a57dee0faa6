using System;
using System.Transactions;
using Worm.Authentication;
using Worm.Settings;

namespace Worm {
	/// <summary>A line of the program's log (logins, changes of users and rights), kept while "System.UseApplicationLog" is on.</summary>
	[DbTable("ApplicationLog")]
	public class ApplicationLog : DbObject<ApplicationLog> {
		[DbField(FieldFlags.Clob)]
		public string Message { get; set; }

		[DbField]
		public ResultMessageType Type { get; set; }

		[DbField]
		public DateTime CreatedDate { get; set; }

		[DbField(FieldFlags.Nullable)]
		public int? UserId { get; set; }

		[DbField(100)]
		public string WorkstationId { get; set; }

		/// <summary>Writes the message with the logged user and the workstation, outside any running transaction.</summary>
		public static Result Create(string message, ResultMessageType type = ResultMessageType.Info) {
			using (new TransactionScope(TransactionScopeOption.Suppress)) {
				if (!Setting.GetValue("System.UseApplicationLog", true))
					return new Result();
				return new ApplicationLog {
					Message = message, Type = type, CreatedDate = DateTime.Now,
					UserId = Session.LoggedUser?.Id, WorkstationId = Factory.WorkstationId
				}.Save();
			}
		}

		public override string ToString() => CreatedDate + " " + Message;
	}
}
