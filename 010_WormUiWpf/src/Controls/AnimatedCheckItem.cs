using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using DevExpress.Xpf.Bars;

namespace Worm.Ui.Wpf.Controls
{
    /// <summary>
    /// A check item that, while DoAnimation is set, blinks between Glyph1 and Glyph2 to draw
    /// attention (the messenger's new-message signal).
    /// </summary>
    public class AnimatedCheckItem : BarCheckItem
    {
        public static readonly DependencyProperty DoAnimationProperty = DependencyProperty.Register(
            "DoAnimation", typeof(bool), typeof(AnimatedCheckItem), new PropertyMetadata(false, (d, e) => ((AnimatedCheckItem)d).OnDoAnimationChanged((bool)e.NewValue)));

        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };

        public AnimatedCheckItem()
        {
            _timer.Tick += (s, e) => Glyph = Glyph == Glyph1 ? Glyph2 : Glyph1;
        }

        public bool DoAnimation
        {
            get => (bool)GetValue(DoAnimationProperty);
            set => SetValue(DoAnimationProperty, value);
        }

        public ImageSource Glyph1 { get; set; }
        public ImageSource Glyph2 { get; set; }

        private void OnDoAnimationChanged(bool animate)
        {
            if (animate)
                _timer.Start();
            else
            {
                _timer.Stop();
                Glyph = Glyph1;
            }
        }
    }
}
