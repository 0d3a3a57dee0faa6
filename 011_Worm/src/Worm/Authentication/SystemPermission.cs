namespace Worm.Authentication {
	/// <summary>The framework's own permission ids (the business ones start at 1000).</summary>
	public enum SystemPermission {
		Administration = 1,
		ManageUsers = 2,
		PermissionsManager = 3,
		UserRolePermission = 4,
		PpPermToUser = 5,
		ChangeOtherUserPass = 6,
		Templates = 7,
		TemplateForm = 8,
		AccessTemplates = 9,
		EditViewTemplate = 10,
		DesignForms = 11,
		Reports = 12,
		REPORT = 13,
		ReportDesigner = 14,
		RepManagement = 15,
		PRINT = 16,
		PrintForms = 17,
		Messenger = 18
	}
}
