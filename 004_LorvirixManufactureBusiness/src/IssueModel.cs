using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Worm;

namespace Lorvirix.Manufacture.Business
{
    /// <summary>
    /// Settlement of work-order BOM lines: DoIssue issues the inputs and/or outputs of the lines
    /// (WorkOrder.CreateIssue) and appends the outcome to Result.
    /// </summary>
    public class IssueModel
    {
        public IssueModel(IEnumerable<object> lines, Result result)
        {
            Lines = lines.OfType<BOMLine>().ToArray();
            Result = result ?? new Result();
            DoIssue = new RelayCommand(_ => Result.Append(WorkOrder.CreateIssue(Lines, Input, Output)));
        }

        public BOMLine[] Lines { get; }

        public bool Input { get; set; }

        public bool Output { get; set; }

        public Result Result { get; }

        public ICommand DoIssue { get; }
    }
}
