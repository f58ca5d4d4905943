/*
 * Supplies WPF binding converters that invert booleans and compare integers.
 * InvertedBooleanToVisibilityConverter maps true to Collapsed, InverseBooleanConverter negates one
 * way only, and IntCompareConverter evaluates an operator-and-number string passed as the
 * ConverterParameter. None of them keeps state between calls.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Core.GUI
{
    [ValueConversion(typeof(bool), typeof(Visibility))]
	public class InvertedBooleanToVisibilityConverter: IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if ((bool)value)
				return Visibility.Collapsed;
			else
				return Visibility.Visible;
		}
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Only Visible maps back to false, so Hidden as well as Collapsed comes back as true.
			if((Visibility)value == Visibility.Visible)
				return false;
			else
				return true;
		}
	}
	
    [ValueConversionAttribute(typeof(bool), typeof(bool))]
    public class InverseBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            if (targetType != typeof(bool)) {
                throw new InvalidOperationException("The target must be a boolean");
            }
            return !(bool) value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        #endregion
    }
    [ValueConversionAttribute(typeof(int), typeof(bool))]
    public class IntCompareConverter : IValueConverter {
        /// <summary>
        /// Two-character operators are listed before '&gt;' and '&lt;' so that '&gt;=5' matches
        /// '&gt;=' instead of stopping at '&gt;'.
        /// </summary>
        string[] operators = new string[]{"==", ">=", "<=", "!=", ">", "<" };

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            int numValue = (int)value;
            string valueToCompare = parameter as string;
            if (valueToCompare != null) {
                string op = "==";
                int opLength = 0;
                foreach(string str in operators) {
                    // The operator may be found anywhere, but the number is cut from just past its
                    // length, so the operator must lead: '>=5' gives '>=' and the text '5'.
                    if(valueToCompare.IndexOf(str) != -1) {
                        op = str;
                        opLength = str.Length;
                        break;
                    }
                }

                int valueToCompareInt = 0;
                // With no operator the whole text is parsed as an equality test ('3' means ==3),
                // while a bare '>' leaves nothing to parse and compares against 0.
                if(opLength < valueToCompare.Length)
                    valueToCompareInt = int.Parse(valueToCompare.Substring(opLength));

                switch(op) {
                    case "==":
                        return numValue == valueToCompareInt;
                    case ">":
                        return  numValue > valueToCompareInt;
                    case ">=":
                        return numValue >= valueToCompareInt;
                    case "<":
                        return numValue < valueToCompareInt;
                    case "<=":
                        return numValue <= valueToCompareInt;
                    case "!=":
                        return !(numValue == valueToCompareInt);
                }
            }
      
            // Reached only when the parameter is not a string, because every string ends in one of
            // the cases above.
            throw new InvalidOperationException("IntCompareConverter needs one of the following strings as parameter: '<', '>', '==', '>=', '<=' or '!=' followed by the value to compare");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            throw new NotSupportedException();
        }

        #endregion
    }
}
