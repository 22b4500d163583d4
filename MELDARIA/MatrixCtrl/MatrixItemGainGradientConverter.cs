/*
 * Maps a bound number to one of seven fixed points by comparing it against bands three units wide
 * below zero, and defines a holder for a number and three flags. The holder's properties are set
 * only in its constructor.
 */
using System;
using System.Windows;
using System.Globalization;
using System.Windows.Data;


namespace MELDARIA.MatrixCtrl
{
    public class MatrixItemGainGradientConverter : IValueConverter
    {
        /// <summary>
        /// Index 0 is chosen only for exactly zero, and indexes 1 to 6 for progressively lower
        /// values.
        /// </summary>
        public static readonly Point[] tbPoint = new Point[] {  new Point(5.5, -4.5),  new Point(2.3, -1.3), new Point(1.3, -0.3), new Point(1, 0 ), new Point(0.75, 0.25), new Point(0.43, 0.59 ), new Point(0.03, 0.97 ) };
        
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value converts to 0 and so yields tbPoint[0].
            double d = System.Convert.ToDouble(value);
            Point pDraw = tbPoint[0];
            if (d == 0)
            {
                pDraw = tbPoint[0];
            }
            else if (d > -3)
            {
                pDraw = tbPoint[1];
            }
            else if (d > -6)
            {
                pDraw = tbPoint[2];
            }
            else if (d > -9)
            {
                pDraw = tbPoint[3];
            }
            else if (d > -12)
            {
                pDraw = tbPoint[4];
            }
            else if (d > -15)
            {
                pDraw = tbPoint[5];
            }
            else
            {
                pDraw = tbPoint[6];
            }

            return pDraw;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return 0;
        }
    }

    public class MatrixStereoObj
    {

        /// <summary>
        /// The private setters keep these values fixed after construction.
        /// </summary>
        public MatrixStereoObj(int nNo, bool bVertical, bool bStereo, bool bEven)
        {
            this.nNo = nNo;
            this.bVertical = bVertical;
            this.bStereo = bStereo;
            this.bEven = bEven;
        }

        public int nNo { get; private set; }

        public bool bVertical { get; private set; }

        public bool bStereo { get; private set; }

        public bool bEven { get; private set; }

    }


   
}
