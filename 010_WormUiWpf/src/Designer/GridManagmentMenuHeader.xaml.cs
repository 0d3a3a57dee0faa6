/*
 * Lets the user size one designer grid row or column as Auto, star or pixels, keeping two
 * definitions in step: the template definition, whose Height or Width is stored as text, and the
 * live WPF definition that the designer grid lays out with. A constructor overload picks row or
 * column mode and calls SetSpinValue, which reads the template text once to choose the mode and
 * highlight its border. After that, the three mode buttons and every spin edit change write the
 * template text and a matching GridLength together. The spin, plus and minus controls are disabled
 * in Auto mode, because no number applies there.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using DevExpress.Xpf.Editors;
using Worm.Ui.Core;

namespace Worm.Ui.Wpf.Designer
{
    public partial class GridManagmentMenuHeader
    {
        /// <summary>
        /// Text-based size source that is read on start and rewritten on every change; only the row
        /// pair or the column pair is set, depending on the constructor used.
        /// </summary>
        private readonly RowDefinition _templateRowDefinition;
        private readonly System.Windows.Controls.RowDefinition _gridRowDefinition;
        private readonly ColumnDefinition _templateColumnDefinition;
        private readonly System.Windows.Controls.ColumnDefinition _gridColumnDefinition;
        /// <summary>
        /// Never assigned in the column constructor, so it stays false there, and every branch then
        /// works on the column fields.
        /// </summary>
        private readonly bool _isRow;
        /// <summary>
        /// True only in pixel mode. It decides whether a spin value is written as plain pixels or
        /// with a trailing "*", and it sets MinValue.
        /// </summary>
        private bool _isPixels;

        /// <summary>
        /// Bound to the spin editor's minimum in SetSpinValue and checked by BtnMinusClick, so
        /// pixel sizes stop at 25 and star weights stop at 1.
        /// </summary>
        public decimal MinValue => _isPixels ? 25 : 1;

        public GridManagmentMenuHeader(System.Windows.Controls.RowDefinition gridRowDefinition, RowDefinition templateRowDefinition)
        {
            InitializeComponent();

            _gridRowDefinition = gridRowDefinition;
            _templateRowDefinition = templateRowDefinition;
            // Subscribed before SetSpinValue, so the initial spin value set there already runs
            // through the handler and is written back to both definitions.
            spinSize.EditValueChanged += SpinSizeEditValueChanged;
            _isRow = true;

            headerLabel.Text = "Wiersz";

            SetSpinValue();
        }

        public GridManagmentMenuHeader(System.Windows.Controls.ColumnDefinition gridColumnDefinition, ColumnDefinition templateColumnDefinition)
        {
            InitializeComponent();

            _gridColumnDefinition = gridColumnDefinition;
            _templateColumnDefinition = templateColumnDefinition;
            spinSize.EditValueChanged += SpinSizeEditValueChanged;

            headerLabel.Text = "Kolumna";

            SetSpinValue();
        }

        /// <summary>
        /// Anything containing "Auto" gives Auto mode, anything else containing "*" gives star
        /// mode, and all other text gives pixel mode. Auto is tested first, so Auto wins when both
        /// appear. Each branch sets _isPixels before it assigns spinSize.Value, so the change
        /// handler writes in the right unit.
        /// </summary>
        private void SetSpinValue()
        {
            spinSize.DataContext = this;
            spinSize.SetBinding(SpinEdit.MinValueProperty, nameof(MinValue));

            if (_isRow)
            {
                if (!string.IsNullOrEmpty(_templateRowDefinition.Height) && _templateRowDefinition.Height.Contains("Auto"))
                {
                    _isPixels = false;

                    borAuto.BorderBrush = Brushes.Red;

                    SetMeasureButtonsEnabled(false);
                    spinSize.DisplayFormatString = "(Auto)";
                }
                else if (!string.IsNullOrEmpty(_templateRowDefinition.Height) &&
                         _templateRowDefinition.Height.Contains("*"))
                {
                    _isPixels = false;

                    borStar.BorderBrush = Brushes.Red;

                    spinSize.DisplayFormatString = "####";
                    SetMeasureButtonsEnabled(true);
                    // A star weight is the text before the "*", parsed invariantly: "2.5*" gives
                    // 2.5. A lone "*" has length 1 and falls back to weight 1.
                    if (!string.IsNullOrEmpty(_templateRowDefinition.Height) &&
                        _templateRowDefinition.Height.Length > 1 && _templateRowDefinition.Height.Contains("*"))
                        spinSize.Value =
                            Convert.ToDecimal(_templateRowDefinition.Height.Split('*')[0],
                                CultureInfo.InvariantCulture);
                    else
                        spinSize.Value = 1;
                }
                else
                {
                    _isPixels = true;
                    borPx.BorderBrush = Brushes.Red;
                    spinSize.DisplayFormatString = "#### px";
                    SetMeasureButtonsEnabled(true);
                    // If the pixel text does not parse, for example when it is null or empty, the
                    // spin keeps its current value and nothing is written.
                    if (decimal.TryParse(_templateRowDefinition.Height, out var result))
                        spinSize.Value = result;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(_templateColumnDefinition.Width) && _templateColumnDefinition.Width.Contains("Auto"))
                {
                    _isPixels = false;

                    borAuto.BorderBrush = Brushes.Red;

                    SetMeasureButtonsEnabled(false);
                    spinSize.DisplayFormatString = "(Auto)";
                }
                else if (!string.IsNullOrEmpty(_templateColumnDefinition.Width) && _templateColumnDefinition.Width.Contains("*"))
                {
                    borStar.BorderBrush = Brushes.Red;
                    spinSize.DisplayFormatString = "####";
                    _isPixels = false;
                    SetMeasureButtonsEnabled(true);
                    if (!string.IsNullOrEmpty(_templateColumnDefinition.Width) && _templateColumnDefinition.Width.Length > 1 && _templateColumnDefinition.Width.Contains("*"))
                        spinSize.Value = Convert.ToDecimal(_templateColumnDefinition.Width.Split('*')[0], CultureInfo.InvariantCulture);
                    else
                        spinSize.Value = 1;
                }
                else
                {
                    borPx.BorderBrush = Brushes.Red;
                    spinSize.DisplayFormatString = "#### px";
                    SetMeasureButtonsEnabled(true);
                    _isPixels = true;
                    if (decimal.TryParse(_templateColumnDefinition.Width, out var result))
                        spinSize.Value = result;
                }
            }
        }

        /// <summary>
        /// Star mode stores the value with a "*" suffix and applies a star GridLength: a value of 3
        /// becomes "3*" and 3 star. Pixel mode always stores the plain number, but it resizes the
        /// live grid only when the stored text fails to parse or is above 25. A value of 25 is
        /// therefore written to the template and left off the grid.
        /// </summary>
        private void SpinSizeEditValueChanged(object sender, EditValueChangedEventArgs e)
        {
            if (_isRow)
            {
                if (_isPixels)
                {
                    _templateRowDefinition.Height = spinSize.Value.ToString(CultureInfo.InvariantCulture);
                    if (!decimal.TryParse(_templateRowDefinition.Height, out var result) || result > 25)
                    {
                        _gridRowDefinition.Height = new GridLength((double)spinSize.Value);
                    }
                }
                else
                {
                    _templateRowDefinition.Height = spinSize.Value.ToString(CultureInfo.InvariantCulture) + "*";
                    _gridRowDefinition.Height = new GridLength((double)spinSize.Value, GridUnitType.Star);
                }
            }
            else
            {
                if (_isPixels)
                {
                    _templateColumnDefinition.Width = spinSize.Value.ToString(CultureInfo.InvariantCulture);
                    if (!decimal.TryParse(_templateColumnDefinition.Width, out var result) || result > 25)
                    {
                        _gridColumnDefinition.Width = new GridLength((double)spinSize.Value);
                    }
                }
                else
                {
                    _templateColumnDefinition.Width = spinSize.Value.ToString(CultureInfo.InvariantCulture) + "*";
                    _gridColumnDefinition.Width = new GridLength((double)spinSize.Value, GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Steps by whole units within MinValue..9999, so the buttons cannot take the spin below
        /// the mode's floor or above four digits.
        /// </summary>
        private void BtnMinusClick(object sender, RoutedEventArgs e)
        {
            if (spinSize.Value <= MinValue)
                return;

            spinSize.Value -= 1;
        }

        private void BtnPlusClick(object sender, RoutedEventArgs e)
        {
            if (spinSize.Value >= 9999)
                return;

            spinSize.Value += 1;
        }

        /// <summary>
        /// The spin value is left alone, so the number from before is kept and only shown as
        /// "(Auto)". UpdateLayout makes the new display format show at once.
        /// </summary>
        private void BtnAutoClick(object sender, RoutedEventArgs e)
        {
            borAuto.BorderBrush = Brushes.Red;
            borStar.BorderBrush = Brushes.Transparent;
            borPx.BorderBrush = Brushes.Transparent;

            _isPixels = false;

            spinSize.DisplayFormatString = "(Auto)";
            spinSize.UpdateLayout();
            SetMeasureButtonsEnabled(false);

            if (_isRow)
            {
                _templateRowDefinition.Height = "Auto";
                _gridRowDefinition.Height = GridLength.Auto;
            }
            else
            {
                _templateColumnDefinition.Width = "Auto";
                _gridColumnDefinition.Width = GridLength.Auto;
            }
        }

        /// <summary>
        /// _isPixels is cleared before Value is set to 1, so any change event raised here already
        /// writes star form. The explicit assignments below then store "*" and 1 star, whether or
        /// not the event fired.
        /// </summary>
        private void BtnStarClick(object sender, RoutedEventArgs e)
        {
            borStar.BorderBrush = Brushes.Red;
            borAuto.BorderBrush = Brushes.Transparent;
            borPx.BorderBrush = Brushes.Transparent;

            spinSize.DisplayFormatString = null;

            _isPixels = false;
            spinSize.Value = 1;
            spinSize.DisplayFormatString = "####";
            SetMeasureButtonsEnabled(true);

            if (_isRow)
            {
                _templateRowDefinition.Height = "*";
                _gridRowDefinition.Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                _templateColumnDefinition.Width = "*";
                _gridColumnDefinition.Width = new GridLength(1, GridUnitType.Star);
            }
        }

        /// <summary>
        /// Setting 25 through the spin would not resize the grid, because the handler only applies
        /// values above 25. The explicit 25-pixel GridLength below covers that case.
        /// </summary>
        private void BtnPxClick(object sender, RoutedEventArgs e)
        {
            _isPixels = true;

            borAuto.BorderBrush = Brushes.Transparent;
            borStar.BorderBrush = Brushes.Transparent;
            borPx.BorderBrush = Brushes.Red;

            SetMeasureButtonsEnabled(true);

            spinSize.Value = 25;
            spinSize.DisplayFormatString = "#### px";
            if (_isRow)
            {
                _templateRowDefinition.Height = "25";
                _gridRowDefinition.Height = new GridLength(25, GridUnitType.Pixel);
            }
            else
            {
                _templateColumnDefinition.Width = "25";
                _gridColumnDefinition.Width = new GridLength(25, GridUnitType.Pixel);
            }
        }

        /// <summary>
        /// Turns the plus and minus buttons and the size box on or off together; only Auto mode
        /// passes false.
        /// </summary>
        private void SetMeasureButtonsEnabled(bool value)
        {
            btnPlus.IsEnabled = value;
            btnMinus.IsEnabled = value;
            borSize.IsEnabled = value;
        }
    }
}
