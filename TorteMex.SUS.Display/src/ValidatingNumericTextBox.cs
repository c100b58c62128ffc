namespace TorteMex.SUS.Display
{
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class ValidatingNumericTextBox : RestrictedCharacterSetTextBox
    {
        public NumericValueState TextBoxState
        {
            get { return textBoxState; }
        }

        public double NumericValue
        {
            get { return numericValue; }
        }

        public double Maximum
        {
            get { return maximum; }
            set
            {
                // The new maximum is raised to the current minimum if it is lower, so set Minimum
                // before Maximum when narrowing the range.
                maximum = Math.Max(value, minimum);
                SetMaxTextLength();
            }
        }

        public double Minimum
        {
            get { return minimum; }
            set
            {
                // The new minimum is lowered to the current maximum if it is higher.
                minimum = Math.Min(value, maximum);
                SetMaxTextLength();
            }
        }

        public double DefaultValue
        {
            get { return defaultValue; }
            
            /// <summary>
            /// Sets the object's DefaultValue: the normal initial value, not necessarily 0.
            /// Ensures that the DefaultValue does not exceed the value range.
            /// </summary>
            set
            {
                // The value is clamped only when it is set, so a later change to Minimum or
                // Maximum does not move it.
                if (value < minimum)
                {
                    defaultValue = minimum;
                }
                else if (value > maximum)
                {
                    defaultValue = maximum;
                }
                else
                {                    
                    defaultValue = value;
                }
            }
        }

        public int NumberOfDecimalPlaces
        {
            get { return numberOfDecimalPlaces; }
            set
            {
                numberOfDecimalPlaces = value;
                SetMaxTextLength();
            }
        }

        private NumericValueState textBoxState;
        private double numericValue;
        private double maximum;
        private double minimum;
        private double defaultValue;
        private int numberOfDecimalPlaces;

        private System.ComponentModel.IContainer components = null;

        public ValidatingNumericTextBox()
        {
            minimum = Double.MinValue;
            maximum = Double.MaxValue;
            numberOfDecimalPlaces = 0;
            defaultValue = 0;
            InitializeComponent();
            CheckValue();
            SetMaxTextLength();
        }

        /// <summary>
        /// CheckValue runs before the base call raises TextChanged, so TextChanged handlers read
        /// TextBoxState and NumericValue from the new text.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            CheckValue();
            base.OnTextChanged(e);
        }

        private void CheckValue()
        {
            if (string.IsNullOrEmpty(Text))
            {
                textBoxState = NumericValueState.Blank;
                // A blank box reports zero rather than DefaultValue.
                numericValue = 0;
            }
            else
            {
                try
                {
                    // Double.Parse uses the current culture. If it throws, numericValue keeps its
                    // last parsed value, so read NumericValue only when the state is OK.
                    numericValue = Double.Parse(Text);

                    if (numericValue < minimum)
                    {
                        textBoxState = NumericValueState.TooSmall;
                    }
                    else if (numericValue > maximum)
                    {
                        textBoxState = NumericValueState.TooLarge;
                    }
                    else
                    {
                        textBoxState = NumericValueState.OK;
                    }
                }
                catch (ArgumentException)
                {
                    textBoxState = NumericValueState.NotANumber;
                }
                catch (FormatException)
                {
                    textBoxState = NumericValueState.NotANumber;
                }
                catch (OverflowException)
                {
                    // A number outside the double range is reported as TooLarge.
                    textBoxState = NumericValueState.TooLarge;
                }
            }
        }
        
        /// <summary>
        /// Uses the maximum and minimum values to find the necessary text length
        /// </summary>
        private void SetMaxTextLength()
        {
            int minTextLength = ConvertValueToTextLength(minimum, numberOfDecimalPlaces);
            int maxTextLength = ConvertValueToTextLength(maximum, numberOfDecimalPlaces);
            // The default range from Double.MinValue to Double.MaxValue gives 309 digits plus a
            // sign, so MaxLength is 310.
            this.MaxLength = Math.Max(minTextLength, maxTextLength);
        }

        /// <summary>
        /// Returns the text length needed to represent a value given the number of
        /// decimal places for display.
        /// </summary>
        private int ConvertValueToTextLength(double theValue, int numDecimalPlaces)
        {
            int textLength = 0;
            double absValue = Math.Abs(theValue);

            // Deal with the whole number part
            if (absValue >= 1)
            {
                // The whole-number digit count is floor(log10) + 1, so 123.45 needs 3 digits. With
                // 2 decimal places, -123.45 needs 3 + 1 for the sign + 3 = 7 characters.
                double tempLength = Math.Floor(Math.Log10(absValue)) + 1;
                textLength = Convert.ToInt32(tempLength);
            }
            else
            {
                textLength = 1;
            }

            if (theValue < 0)
            {
                textLength++;
            }

            // Keep in mind that the decimal point counts also
            if (numDecimalPlaces > 0)
            {
                textLength += numDecimalPlaces + 1;
            }

            return textLength;
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ResumeLayout(false);
        }

        #endregion

    }
}
