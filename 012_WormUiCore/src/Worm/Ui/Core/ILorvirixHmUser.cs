using System.Collections.Generic;
using Worm.Authentication;

namespace Worm.Ui.Core {
	/// <summary>A user tied to an operator of the ERP (HM): the operator, its password and whether it logs on integrated.</summary>
	public interface ILorvirixHmUser : ILorvirixUser {
		IUser Operator { get; set; }
		string OperatorPassword { get; set; }
		bool IsOperatorIntegrated { get; set; }
		IEnumerable<IUser> LoadOperators();
	}
}
