/*
 * Tests the SmartPropertyGrid plug-in's editors, viewers, validators and converters. Station and
 * Range are sample objects whose property attributes name an editor, a viewer and a validator.
 * OnGrid shows a grid with the plug-in's editors registered for the test's length, and Find walks
 * the grid's properties by name. The remaining tests call validators and converters directly, with
 * values inside and just past their limits.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using TorteMex.PPS.Plugin.SPG;
using TorteMex.PPS.Plugin.SPG.Editors;
using TorteMex.PPS.Plugin.SPG.InPlaceControls;
using TorteMex.PPS.Plugin.SPG.Validation;
using TorteMex.PPS.Plugin.SPG.Viewers;
using TorteMex.PPS.SPG.Core;
using VisualHint.SmartPropertyGrid;
using Xunit;
using IPAddress = TorteMex.PPS.Utility.IPAddress;
using PropertyGrid = VisualHint.SmartPropertyGrid.PropertyGrid;

namespace TorteMex.Tests.PPS.Plugin.SPG
{
    public class SpgTests
    {
        public class Station
        {
            /// <summary>
            /// The default 10 is shown as "010" by the three-digit in-place control.
            /// </summary>
            private long m_port = 10;

            /// <summary>
            /// The validator gives a range of 1 to 100 and three digits. The control's maximum of
            /// 100 and the padded text are checked against it.
            /// </summary>
            [Category("Network")]
            [PropertyEditor(LongPropertyEditor.EditorName), PropertyViewer(typeof(LongPropertyViewer)), LongPropertyValidator(1, 100, 3)]
            public long Port
            {
                get { return m_port; }
                // The value is stored only after Validate returns, so a refused value leaves the
                // old one; the in-place test expects Port to stay 10 after 500.
                set
                {
                    PropertyValidator.Validate(this, "Port", value);
                    m_port = value;
                }
            }

            [Category("Audio")]
            [PropertyEditor("IntegerPropertyEditor"), PropertyViewer(typeof(IntegerPropertyViewer)), IntegerPropertyValidator(1, 127, 3)]
            public int Volume { get; set; } = 5;
        }

        /// <summary>
        /// Walks from the first property to the right bound. A clone of the enumerator is returned
        /// so the caller holds its own position, and null means no property has that name.
        /// </summary>
        private static PropertyEnumerator Find(PropertyGrid grid, string name)
        {
            for (PropertyEnumerator e = grid.FirstProperty; e != e.RightBound; e.MoveNext())
            {
                if (e.Property.Name == name)
                {
                    return (PropertyEnumerator)e.Clone();
                }
            }
            return null;
        }

        /// <summary>
        /// The form is shown so the grid is live when the editors are registered. Unregistering
        /// runs in finally even when an assertion fails, and the using block disposes the form.
        /// </summary>
        private static void OnGrid(Action<PropertyGrid> test)
        {
            using (Form form = new Form())
            {
                PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill };
                form.Controls.Add(grid);
                form.Show();
                PropertyEditorHelper.RegisterPropertyEditor(grid);
                try
                {
                    test(grid);
                }
                finally
                {
                    PropertyEditorHelper.UnregisterPropertyEditor(grid);
                }
            }
        }

        [Fact]
        public void RegisteredGridGivesPropertiesTheEditorAndViewerTheirAttributesName()
        {
            OnGrid(grid =>
            {
                grid.SelectedObject = new Station();

                // Volume's attributes name the integer editor and viewer, so its Feel and Look
                // must be those types.
                PropertyValue volume = Find(grid, "Volume").Property.Value;
                Assert.IsType<IntegerPropertyEditor>(volume.Feel);
                Assert.IsType<IntegerPropertyViewer>(volume.Look);
                // The viewer takes its digits from the property's validator.
                Assert.Equal("005", volume.DisplayString);
            });
        }

        [Fact]
        public void InPlaceControlEditsValueOnGridAndValidatorRefusesValueOutOfRange()
        {
            OnGrid(grid =>
            {
                Station station = new Station();
                grid.SelectedObject = station;
                ValueValidationEventArgs validation = null;
                // Keeps the arguments of the latest validation, and each commit replaces them.
                grid.ValueValidation += (sender, e) => validation = e;

                // Selecting Port creates its in-place control, which shows the value padded to
                // three digits and takes its maximum from the validator.
                grid.SelectProperty(Find(grid, "Port"));
                InPlaceLongControl control = Assert.IsType<InPlaceLongControl>(grid.InPlaceControl);
                Assert.Equal("010", control.Text);
                Assert.Equal(100, control.MaximumValue);

                // 500 is above the maximum of 100: the commit reports an exception from the
                // client, Port stays 10, and the exception is a ToolTipException.
                control.Text = "500";
                Assert.Equal(PropertyValue.ValueValidationResult.ExceptionByClient, control.CommitChanges(true));
                Assert.Equal(10, station.Port);
                Assert.IsType<ToolTipException>(validation.Exception);

                // 50 is in range: the commit validates, Port becomes 50, and the new validation
                // event carries no exception.
                control.Text = "50";
                Assert.Equal(PropertyValue.ValueValidationResult.Validated, control.CommitChanges(true));
                Assert.Equal(50, station.Port);
                Assert.Null(validation.Exception);
            });
        }

        public class Range
        {
            /// <summary>
            /// The default is a single address with no dash.
            /// </summary>
            [PropertyEditor(IPAddressRangePropertyEditor.EditorName), PropertyViewer(typeof(IPAddressRangePropertyViewer)), IPAddressRangePropertyValidator]
            public string Addresses { get; set; } = "10.0.0.1";
        }

        [Fact]
        public void IPAddressRangeEditorAndViewerShowAnAddressWithoutTheDash()
        {
            OnGrid(grid =>
            {
                grid.SelectedObject = new Range();

                grid.SelectProperty(Find(grid, "Addresses"));
                Assert.IsType<InPlaceIPAddressRangeControl>(grid.InPlaceControl);
                // Painting the grid runs the range viewer on that address. The test only requires
                // that drawing it does not throw.
                using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(grid.Width, grid.Height))
                {
                    grid.DrawToBitmap(bitmap, grid.ClientRectangle);
                }
            });
        }

        [Fact]
        public void IPAddressValidatorRefusesBadAddressAndOctetOutOfRange()
        {
            IPAddressPropertyValidator validator = new IPAddressPropertyValidator(true, true, true, true);
            Exception ex;

            Assert.True(validator.Validate("192.168.1.20", out ex));
            // An address with only three octets is refused with a ToolTipException.
            Assert.False(validator.Validate("192.168.1", out ex));
            Assert.IsType<ToolTipException>(ex);
            // The first octet of a host address is 1 to 223.
            Assert.False(validator.Validate("224.0.0.1", out ex));
            // The refusal's inner message names 223, the upper limit of the first octet.
            Assert.Contains("223", ex.InnerException.Message);
        }

        [Fact]
        public void SubnetMaskValidatorRefusesNonContiguousMaskAndMaskLongerThanItsMaximum()
        {
            IPAddressSubnetMaskPropertyValidator validator = new IPAddressSubnetMaskPropertyValidator(24);
            Exception ex;

            Assert.True(validator.Validate(new IPAddress("255.255.255.0"), out ex));
            Assert.False(validator.Validate(new IPAddress("255.0.255.0"), out ex));
            Assert.IsType<ToolTipException>(ex);
            Assert.False(validator.Validate(new IPAddress("255.255.255.128"), out ex));
        }

        [Fact]
        public void HexadecimalStringValidatorRefusesMissingSegmentAndNonHexDigit()
        {
            HexadecimalStringPropertyValidator validator = new HexadecimalStringPropertyValidator();
            Exception ex;

            // Six colon-separated pairs are accepted, and five are refused. The inner message of
            // the refusal for "5G" names the bad segment.
            Assert.True(validator.Validate("00:1A:2B:3C:4D:5E", out ex));
            Assert.False(validator.Validate("00:1A:2B:3C:4D", out ex));
            Assert.False(validator.Validate("00:1A:2B:3C:4D:5G", out ex));
            Assert.Contains("5G", ex.InnerException.Message);
        }

        [Fact]
        public void TimeOfDayIsParsedAndValidatedInSeconds()
        {
            // Parse returns hours, minutes and seconds. It returns null for a minute of 60 and for
            // text with only two fields.
            Assert.Equal(new[] { 12, 30, 5 }, HoursMinutesSecondsPropertyValidatorAttribute.Parse("12:30:05"));
            Assert.Null(HoursMinutesSecondsPropertyValidatorAttribute.Parse("12:60:00"));
            Assert.Null(HoursMinutesSecondsPropertyValidatorAttribute.Parse("12:30"));

            HoursMinutesSecondsPropertyValidatorAttribute validator = new HoursMinutesSecondsPropertyValidatorAttribute(0, 86399);
            Exception ex;
            // The range is in seconds: 12 × 3600 = 43200 is inside 0 to 86399. 86400 is one past
            // the end, and the message gives the limit as 23 hours 59 minutes 59 seconds.
            Assert.True(validator.Validate(12 * 3600, out ex));
            Assert.False(validator.Validate(86400, out ex));
            Assert.Contains("23 hours 59 minutes 59 seconds", ex.InnerException.Message);
        }

        [Fact]
        public void DegreesMinutesSecondsConverterKeepsTheSignBelowOneDegreeAndRefusesTextWithoutDegrees()
        {
            DegreesMinutesSecondsConverter converter = new DegreesMinutesSecondsConverter();

            // At -0.5 the whole-degree part is 0, so the sign has to be carried by the text, which
            // must start "-0". Parsing it back must give -0.5 again, and empty text, which has no
            // degrees, throws FormatException.
            string text = (string)converter.ConvertTo(null, CultureInfo.InvariantCulture, -0.5, typeof(string));
            Assert.StartsWith("-0", text);
            Assert.Equal(-0.5, (double)converter.ConvertFrom(null, CultureInfo.InvariantCulture, text));
            Assert.Throws<FormatException>(() => converter.ConvertFrom(null, CultureInfo.InvariantCulture, ""));
        }

        [Fact]
        public void MultiRangeDecimalValidatorTakesAMultipleWhoseScaledValueIsNotExact()
        {
            // The step is 0.07 and the range bounds are 0.0 and 1.0. 0.14 is two steps and must be
            // accepted although its scaled value is not exactly whole, while 0.15 is not a
            // multiple and is refused.
            MultiRangeDecimalPropertyValidatorAttribute validator = new MultiRangeDecimalPropertyValidatorAttribute(2, 0.07, new double[] { 0.0, 1.0 });
            Exception ex;

            // 0.07 scaled by 100 is 7.000000000000001 as a double
            Assert.True(validator.Validate(0.14, out ex));
            Assert.False(validator.Validate(0.15, out ex));
        }
    }
}
