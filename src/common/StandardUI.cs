/*
 * Applies the program's common look to WinForms controls and grid columns. Formats are read from
 * SystemSetting and FinancialSetting at each call, so settings loaded later do not reach controls
 * already styled.
 */
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;

namespace ra.ce.common
{
	/// <summary>The product's standard look of labels, buttons and date pickers.</summary>
	public class StandardUI
	{
		public static void SetLblUsrPro(ref Label lbl)
		{
			lbl.BackColor = Color.FromArgb(64, 64, 64);
			lbl.ForeColor = Color.White;
		}

		public static void SetBtnPro(ref Button btn, ref ImageList imgList, int index)
		{
			btn.ImageList = imgList;
			btn.ImageIndex = index;
		}

		public static void SetDtpPro(ref DateTimePicker dtp)
		{
			dtp.Format = DateTimePickerFormat.Custom;
			dtp.CustomFormat = SystemSetting.DateFormat;
		}
	}

	public enum ButtonImage32 { exit, save }

	/// <summary>The shared button images: blank 32x32 placeholders, one for each ButtonImage32.</summary>
	public class frmImage
	{
		/// <summary>
		/// Built once, on first use of frmImage, with one blank image per ButtonImage32 member in
		/// value order. An image's index equals its enum value, and its key is the member name, so
		/// exit is index 0 with key "exit".
		/// </summary>
		public static ImageList ImgLst32 = NewImageList();

		private static ImageList NewImageList()
		{
			ImageList list = new ImageList();
			list.ImageSize = new Size(32, 32);
			foreach (ButtonImage32 image in System.Enum.GetValues(typeof(ButtonImage32)))
				list.Images.Add(image.ToString(), new Bitmap(32, 32));
			return list;
		}
	}

	public class UWinGridUtil
	{
		public static void SetUColAmtFormat(UltraGridColumn col, string caption, int width)
		{
			SetUColFormat(col, caption, width, FinancialSetting.AmountFormat);
		}

		public static void SetUColRateFormat(UltraGridColumn col, string caption, int width)
		{
			SetUColFormat(col, caption, width, FinancialSetting.RateFormat);
		}

		private static void SetUColFormat(UltraGridColumn col, string caption, int width, string format)
		{
			col.Header.Caption = caption;
			col.Width = width;
			col.Format = format;
			col.CellAppearance.TextHAlign = HAlign.Right;
		}
	}
}
