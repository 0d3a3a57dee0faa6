using System;

namespace Worm.Ui.Wpf
{
    /// <summary>A form showing one object: its title and type, closed by the program.</summary>
    public interface IForm
    {
        string Title { get; set; }
        Type ObjectType { get; set; }
        void Close();
    }
}
