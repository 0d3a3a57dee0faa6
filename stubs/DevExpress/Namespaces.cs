// Stand-in for DevExpress namespaces (commercial, not served): only the members this project uses.
// The project's files import these namespaces but take no name from them; each needs one type to exist.
namespace DevExpress.Mvvm.UI { static class Imported { } }
namespace DevExpress.Mvvm.Native { static class Imported { } }
namespace DevExpress.Xpf.Core.ServerMode { static class Imported { } }
namespace DevExpress.Xpf.DataView { static class Imported { } }
namespace DevExpress.Xpf.Grid.Native { static class Imported { } }
namespace DevExpress.Xpf.Grid.Printing { static class Imported { } }
namespace DevExpress.Xpf.PivotGrid.PivotGrid.ServerMode { static class Imported { } }
namespace DevExpress.Xpf.ProgressIndication { static class Imported { } }
namespace DevExpress.Xpf.ReportDesigner.Native.UI { static class Imported { } }
namespace DevExpress.XtraReports.Design.Commands { static class Imported { } }
