// Stand-in for Pegasus Imaging SSXBarcode 3 (PICSSXBarcode): makes Code 39 barcodes and reads barcodes, both with ZXing.Net.
using System;
using System.ComponentModel;
using System.Drawing;
using PegasusImaging.WinForms.ImagXpress7;
using ZXing;
using ZXing.Common;

namespace PegasusImaging.WinForms.SSXBarcode3
{
	public enum peBarcodeBPP { peBarcodeBPP_1 = 1 }
	public enum peBarcodeEdition { peBarcodeEdition_Full }
	public enum peBarcodeInkColor { peBarcodeInkColor_Black }
	public enum peBarcodeOrientation { peBarcodeOrientation_Normal }
	public enum peBarcodeStyle { peBarcodeStyle_Simple, ssxSimpleBarcodeStyle = 0 }
	public enum peImageSource { peImageSource_DIB, ssxSourceDIB = 0 }

	public static class UnlockPICSSXBarcode
	{
		public static void PS_Unlock(int key1, int key2, int key3, int key4) { }
	}

	public class PICSSXBarcode : Component
	{
		private Result[] results = new Result[0];

		public bool BarcodeDumpImages { get; set; }
		public peBarcodeEdition BarcodeEdition { get; set; }
		public peBarcodeInkColor BarcodeInkColor { get; set; }
		public peBarcodeOrientation BarcodeOrientation { get; set; }
		public int BarcodeType { get; set; }
		public bool DisplayError { get; set; }
		public bool Enabled { get; set; }
		public Font Font { get; set; }
		public int hDIB { get; set; }
		public peImageSource ImageSource { get; set; }
		public bool MakeBarcodeAdjustBarSize { get; set; }
		public bool MakeBarcodeAutoSize { get; set; }
		public Color MakeBarcodeBackColor { get; set; } = Color.White;
		public short MakeBarcodeBarSize { get; set; } = 3;
		public peBarcodeBPP MakeBarcodeBPP { get; set; }
		public int MakeBarcodeBWidth { get; set; }
		public Color MakeBarcodeForeColor { get; set; } = Color.Black;
		public int MakeBarcodeHeight { get; set; } = 50;
		public int MakeBarcodeMinHeight { get; set; }
		public bool MakeBarcodeShowLDigit { get; set; }
		public bool MakeBarcodeShowRDigit { get; set; }
		public bool MakeBarcodeShowValue { get; set; }
		public peBarcodeStyle MakeBarcodeStyle { get; set; }
		public int MakeBarcodeUPCNotchPercent { get; set; }
		public string MakeBarcodeValue { get; set; }
		public int MakeBarcodeValueGap { get; set; }
		public int MakeBarcodeValueLRGap { get; set; }
		public Font MakeBarcodeValueOFont { get; set; }
		public int MakeBarcodeWidth { get; set; }
		public short MaxBarcodes { get; set; }
		public bool OwnDIB { get; set; }
		public Image Picture { get; set; }
		public string PreProcessAction { get; set; }
		public string SN { get; set; }
		public int WriteChecksumChar { get; set; }
		public Image MakeBarcodePic { get; private set; }
		public int MakeBarcodeDIB { get; private set; }
		public int NumBarcodes { get; private set; }
		public int SSError { get; set; }
		public string BarcodeResult { get; private set; }
		public string BarcodeCodeName { get; private set; }

		public void IntegratorKey(int key1, int key2, int key3, int key4) { }

		public void MakeBarcode()
		{
			// Always draws Code 39 with ZXing, ignoring BarcodeType and MakeBarcodeStyle, whereas
			// the Pegasus control chooses the symbology from BarcodeType.
			BarcodeWriter writer = new BarcodeWriter { Format = BarcodeFormat.CODE_39 };
			writer.Options = new EncodingOptions { PureBarcode = !this.MakeBarcodeShowValue, Height = Math.Max(this.MakeBarcodeHeight, this.MakeBarcodeMinHeight) };
			writer.Options.Width = writer.Encode(this.MakeBarcodeValue).Width * Math.Max(this.MakeBarcodeBarSize, (short)1);
			writer.Renderer = new ZXing.Rendering.BitmapRenderer { Background = this.MakeBarcodeBackColor, Foreground = this.MakeBarcodeForeColor, TextFont = this.MakeBarcodeValueOFont ?? new Font(FontFamily.GenericSansSerif, 10) };
			Dib.Remove(this.MakeBarcodeDIB);
			this.MakeBarcodePic = writer.Write(this.MakeBarcodeValue);
			this.MakeBarcodeDIB = Dib.Add(this.MakeBarcodePic);
		}

		public void AnalyzeBarcode(int left, int top, int width, int height)
		{
			this.results = new Result[0];
			Bitmap image = (Dib.Get(this.hDIB) ?? this.Picture) as Bitmap;
			if (image == null)
			{
				this.NumBarcodes = 0;
				this.SSError = -1;
				return;
			}
			BarcodeReader reader = new BarcodeReader { AutoRotate = true };
			reader.Options.TryHarder = true;
			if (width > 0 && height > 0)
				using (Bitmap area = image.Clone(new Rectangle(left, top, width, height), image.PixelFormat))
					this.results = reader.DecodeMultiple(area) ?? this.results;
			else
				this.results = reader.DecodeMultiple(image) ?? this.results;
			this.NumBarcodes = this.results.Length;
		}

		public void GetBarcode(short index)
		{
			Result result = this.results[index - 1];
			this.BarcodeResult = result.Text;
			this.BarcodeCodeName = result.BarcodeFormat.ToString();
		}
	}
}
