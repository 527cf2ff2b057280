/*
 * Holds a colour as alpha, hue, saturation and brightness doubles and converts it to and from
 * System.Drawing.Color. The Color constructor reads GetHue, GetSaturation and GetBrightness, so
 * Hue is in degrees 0–360, the rest are 0–1, and Brightness is HSL lightness; ToColor turns these
 * back with the HSL-to-RGB formula.
 */
namespace Aid.GeoInfo.View
{
	#region using

	using System.Drawing;

	#endregion

	/// <summary>
	/// AhsbColorクラスの概要説明です
	/// </summary>
	public struct AhsbColor
	{
		/// <summary>
		/// copy from System.Drawing.Color.
		/// </summary>
		public static AhsbColor Zero
		{
			get
			{
				return new AhsbColor(0, 0, 0, 0);
			}
		}

		public double Alpha { get; set; }//A
		public double Hue { get; set; }//H
		public double Saturation { get; set; }//S
		public double Brightness { get; set; }//B

		//コンストラクタです。
		public AhsbColor(double alpha, double hue, double saturation, double brightness)
		{
			// A struct constructor that calls auto-property setters needs every field assigned
			// first; resetting this to the default value satisfies that.
			this = new AhsbColor();

			Alpha = alpha;
			Hue = hue;
			Saturation = saturation;
			Brightness = brightness;
		}

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		/// <param name="color"></param>
		public AhsbColor(System.Drawing.Color color)
		{
			this = new AhsbColor();

			// Divides the byte alpha by 255 so Alpha shares the 0–1 range of the other components.
			Alpha = color.A / 255.0;
			Hue = color.GetHue();
			Saturation = color.GetSaturation();
			Brightness = color.GetBrightness();
		}


		public Color ToColor()
		{
			double t1 = 0f, t2 = 0f;
			double r = 0f, g = 0f, b = 0f;
			double hue = Hue / 360f;

			//輝度が0なら黒。飽和度が0なら輝度だけ
			if (Brightness == 0f)
			{
				r = 0f;
				g = 0f;
				b = 0f;
			}
			else
			{
				if (Saturation == 0f)
				{
					r = Brightness;
					g = Brightness;
					b = Brightness;
				}
				else
				{

					//t2をカッコ内の値として計算していく
					if (Brightness <= 0.5f)
						t2 = Brightness * (1 + Saturation);
					else
						t2 = Brightness + Saturation - Brightness * Saturation;

					//t1をカッコ内の値として計算していく
					t1 = 2 * Brightness - t2;

					//配列でまとめてfor文で回します。
					double[] colors = { hue + (1.0 / 3.0), hue, hue - (1.0 / 3.0) };
					double[] colorresult = new double[3];

					// Worked example, Hue 0, Saturation 1, Brightness 0.5: t2 = 1 and t1 = 0, the
					// wrapped offsets are 1/3, 0 and 2/3, so red falls on the t2 plateau, green at
					// the start of the rising ramp (0) and blue in the t1 tail, giving pure red.
					for (int i = 0; i < 3; i++)
					{
						//繰り返し文の中でrgb計算に使用する hを計算します。
						//例：R = hue + 0.333….. G = hue + 0.0　B = hue - 0.333…..
						if (colors[i] < 0)
							colors[i] += 1;
						else if (colors[i] > 1)
							colors[i] -= 1;

						//hを元にしたrgb計算を行い、合っていれば値を格納します。
						//１つのfor文の中で３回計算されるのでRGBをまとめて計算します。
						if (6 * colors[i] < 1)
							colorresult[i] = t1 + (t2 - t1) * colors[i] * 6;
						else if (2 * colors[i] < 1)
							colorresult[i] = t2;
						else if (3 * colors[i] < 2)
							colorresult[i] = t1 + (t2 - t1) * ((2.0 / 3.0) - colors[i]) * 6;
						else
							colorresult[i] = t1;
					}//end for
					//結果を代入
					r = colorresult[0];
					g = colorresult[1];
					b = colorresult[2];
				}
			}

			// Each channel is scaled by 255, truncated and masked to its low eight bits, so
			// in-range inputs give 0–255 (Alpha 1.0 gives 255).
			return System.Drawing.Color.FromArgb(
				(int)(255 * Alpha) & byte.MaxValue,
				(int)(255 * r) & byte.MaxValue,
				(int)(255 * g) & byte.MaxValue,
				(int)(255 * b) & byte.MaxValue);
		}

		/// <summary>
		/// 同値比較メソッド
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Rejects early on differing hash codes, then requires the exact AhsbColor type before
			// comparing all four doubles exactly, as operator == does.
			if (obj == null)
				return false;
			else if (GetHashCode() != obj.GetHashCode())
				return false;
			else if (obj.GetType() != typeof(AhsbColor))
				return false;
			else
			{
				AhsbColor col = (AhsbColor)obj;
				return col.Alpha == Alpha &&
					col.Hue == Hue &&
					col.Saturation == Saturation &&
					col.Brightness == Brightness;
			}
		}

		/// <summary>
		/// ハッシュコード取得
		/// </summary>
		/// <returns></returns>
		public override int GetHashCode()
		{
			// Each component is scaled to 0–255, truncated and weighted by successive powers of
			// 256, so colours closer than one byte step in every component share a hash.
			return (int)(Alpha * 255) * 0x1000000 + (int)((Hue / 360) * 255) * 0x10000 + (int)(Saturation * 255) * 0x100 + (int)(Brightness * 255);
		}

		/// <summary>
		/// == operator
		/// </summary>
		/// <param name="ac1">object to compare</param>
		/// <param name="ac2">object to compare</param>
		/// <returns></returns>
		public static bool operator ==(AhsbColor ac1, AhsbColor ac2)
		{
			return (ac1.Alpha == ac2.Alpha && ac1.Brightness == ac2.Brightness && ac1.Hue == ac2.Hue && ac1.Saturation == ac2.Saturation);
		}

		/// <summary>
		/// != operator
		/// </summary>
		/// <param name="ac1">object to compare</param>
		/// <param name="ac2">object to compare</param>
		/// <returns></returns>
		public static bool operator !=(AhsbColor ac1, AhsbColor ac2)
		{
			return !(ac1 == ac2);
		}
	}
}
