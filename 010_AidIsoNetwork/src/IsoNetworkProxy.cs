/*
 * Decodes ISO 11783 CAN traffic using a parameter table loaded from tab-separated text. A loader
 * fills pgnPropertyTable with each PGN and the bit layout of its SPNs. DecodeCanMessage then
 * registers the frame's sender in cfTable by source address. If the PGN is known, it extracts
 * every SPN of that group from the 64-bit payload into the sender's values. Loading must come
 * first, or frames only register their senders.
 */
namespace Aid.IsoNetwork {
	using System;
	using System.Collections.Generic;
	using System.IO;

	public class IsoNetworkProxy {
		private const int SizeOfEcuMessageByteArray = 1024;
		//spn&pgnプロパティの格納
		Dictionary<int, IsoSpnProperty> spnPropertyTable = new Dictionary<int, IsoSpnProperty>();
		Dictionary<int, IsoPgnProperty> pgnPropertyTable = new Dictionary<int, IsoPgnProperty>();

		//CFアドレス部の格納
		Dictionary<byte, IsoCF> cfTable = new Dictionary<byte, IsoCF>();

		#region public things

		/// <summary>
		/// The ImplementMessage CanId setter gives this destination to frames whose PDU format is
		/// 0xF0 or above.
		/// </summary>
		public const int IsoAddressGlobal = 0xff;
		public const int IsoAddressNull = 0xfe;
		public VTServerProxy VTServer { get; private set; } = new VTServerProxy();
		#endregion // public things
		#region private things

		/// <summary>
		/// Zero-based column indexes into a tab-split row read by LoadSpnAndPgnFrom.
		/// </summary>
		private static int
			spnAndPgnColumnID_Pgn = 0,
			spnAndPgnColumnID_ParameterGroupLabel = 1,
			spnAndPgnColumnID_PgnLength = 2,
			spnAndPgnColumnID_Acronym = 3,
			spnAndPgnColumnID_Pos = 4,
			spnAndPgnColumnID_SpnLength = 5,
			spnAndPgnColumnID_Spn = 6,
			spnAndPgnColumnID_Name = 7,
			spnAndPgnColumnID_Resolution = 8,
			spnAndPgnColumnID_Offset = 9,
			spnAndPgnColumnID_Units = 10,
			spnAndPgnColumnID_SlotIdentifier = 11;
		Dictionary<int, IsoCanMessage> messageTable = new Dictionary<int, IsoCanMessage>();
		#endregion // private things

		/// <summary>
		/// Adds one SPN per accepted row to its PGN's list. A PGN or SPN cell that is not a number
		/// skips the row, but a number too large for int throws OverflowException out of the
		/// method. An IOException ends the load quietly, keeping the rows already read.
		/// </summary>
		public void LoadSpnAndPgnFrom( StreamReader sr ) {
			try {
				for( string line; ( line = sr.ReadLine() ) != null; ) {
					string[] elements = line.Split( '\t' );
					if( elements.Length < 24 )
						continue;

					string pgnValue = elements[ spnAndPgnColumnID_Pgn ].Trim();

					if( pgnValue.Length == 0 || pgnValue.EndsWith( ":" ) )
						continue;

					int pgn;
					try {
						pgn = Convert.ToInt32(pgnValue);
					} catch( System.FormatException ) {
						continue;
					}

					//指定されたpgn属性要素の取得
					IsoPgnProperty pgnProperty;
					// The first row for a PGN sets its label and acronym, and later rows only add
					// SPNs. The PGN is registered even if the row's SPN part is rejected, so its
					// list may stay empty.
					if( !pgnPropertyTable.TryGetValue( pgn, out pgnProperty ) ) {
						//指定されたpgn属性が存在しない場合、新規作成をして登録
						pgnProperty = new IsoPgnProperty();
						pgnProperty.acronym = elements[ spnAndPgnColumnID_Acronym ].Trim();
						pgnProperty.parameterGroupLabel = elements[ spnAndPgnColumnID_ParameterGroupLabel ].Trim();
						//PGN属性に新しい要素を登録
						pgnPropertyTable.Add( pgn, pgnProperty );
					}

					IsoSpnProperty spnProperty = new IsoSpnProperty();
					try {
						// This loader does not touch the SPN-keyed spnPropertyTable, and a
						// repeated SPN row is appended to the PGN's list again.
						spnProperty.spn = Convert.ToInt32(elements[spnAndPgnColumnID_Spn]);
						spnProperty.name = elements[ spnAndPgnColumnID_Name ];
						spnProperty.slotIdentifier = elements[ spnAndPgnColumnID_SlotIdentifier ];
						spnProperty.length = Convert.ToInt32(elements[spnAndPgnColumnID_SpnLength]);
						// Mask of length low bits, e.g. length 12 gives 0xFFF; the shift is done
						// in long so that a 32-bit signal gets 0xFFFFFFFF.
						spnProperty.mask = ( 1L << spnProperty.length ) - 1;
					} catch( System.FormatException ) {
						continue;
					}

					//spn要素のstartingposを計算
					if( elements[ spnAndPgnColumnID_Pos ].Trim().Split( new char[] { ',', ' ' } ).Length == 1 ) {
						string[] sublist = elements[ spnAndPgnColumnID_Pos ].Trim().Split( '.' );
						try {
							if( sublist.Length == 1 )
								spnProperty.startingPos = ( Convert.ToInt32( sublist[ 0 ] ) - 1 ) * 8;
							else if( sublist.Length == 2 )
								spnProperty.startingPos = ( Convert.ToInt32( sublist[ 0 ] ) - 1 ) * 8 + ( Convert.ToInt32( sublist[ 1 ] ) - 1 );
							else
								continue;

							// PGN要素の中にSPN要素を登録
							pgnProperty.spnPropertyTable.Add( spnProperty );
						} catch( System.FormatException ) {

						}
					}

				}
			} catch( IOException ) {

			}
		}

		public void LoadSlotsFrom( StreamReader sr ) {

		}

		public void LoadManufacturerCodeFrom( StreamReader sr ) {

		}


		public void LoadGlobalSAFrom( StreamReader sr ) {

		}
		public void LoadDdiFrom( StreamReader sr ) {

		}

		/// <summary>
		/// Reads a nine-column layout, keeping only rows whose document column is "ISO 11783-7".
		/// Each SPN goes into the SPN-keyed table and its PGN's list; a repeated SPN makes
		/// Dictionary.Add throw ArgumentException, ending the load.
		/// </summary>
		[Obsolete]
		public void LoadSpnFrom( StreamReader sr ) {

			try {
				for( string line; ( line = sr.ReadLine() ) != null; ) {
					string[] elements = line.Split( '\t' );
					if( elements.Length >= 9 && elements[ 5 ].Trim() == "ISO 11783-7" ) {
						IsoSpnProperty spnProperty = new IsoSpnProperty();
						try {
							spnProperty.spn = Convert.ToInt32(elements[0]);
							spnProperty.name = elements[ 1 ];
							spnProperty.slotIdentifier = elements[ 2 ];
							spnProperty.description = elements[ 3 ];
							spnProperty.spnType = elements[ 4 ];
							spnProperty.document = elements[ 5 ];
							spnProperty.pgn = Convert.ToInt32(elements[6]);
							spnProperty.length = Convert.ToInt32(elements[8]);
							spnProperty.mask = ( 1L << spnProperty.length ) - 1;
						} catch( System.FormatException ) {
							continue;
						}
						if( elements[ 7 ].Trim().Split( new char[] { ',', ' ' } ).Length == 1 ) {
							string[] sublist = elements[ 7 ].Trim().Split( '.' );
							try {
								if( sublist.Length == 1 )
									spnProperty.startingPos = ( Convert.ToInt32( sublist[ 0 ] ) - 1 ) * 8;
								else if( sublist.Length == 2 )
									spnProperty.startingPos = ( Convert.ToInt32( sublist[ 0 ] ) - 1 ) * 8 + ( Convert.ToInt32( sublist[ 1 ] ) - 1 );
								else
									continue;

								//SPN属性に新しい要素を登録
								spnPropertyTable.Add( spnProperty.spn, spnProperty );

								//指定されたpgn属性要素の取得
								IsoPgnProperty pgnProperty;
								// PGNs created here get no label or acronym.
								if( !pgnPropertyTable.TryGetValue( spnProperty.pgn, out pgnProperty ) ) {
									//指定されたpgn属性が存在しない場合は新規作成をして登録
									pgnProperty = new IsoPgnProperty();
									pgnPropertyTable.Add( spnProperty.pgn, pgnProperty );
								}
								pgnProperty.spnPropertyTable.Add( spnProperty );

							} catch( System.FormatException ) {
							}
						}
					}
				}
			} catch( IOException ) {
			}
		}

		byte[] EcuMessageByteArray { get; set; }

		/// <summary>
		/// Returns at once unless the text splits on '*' into exactly two parts with a
		/// two-character suffix. hash is the XOR of the payload's ASCII bytes: "AB" gives 0x41 ^
		/// 0x42 = 0x03.
		/// </summary>
		public void DecodeEcuMessage( string message ) {
			if( EcuMessageByteArray == null ) {
				EcuMessageByteArray = new byte[ SizeOfEcuMessageByteArray ];
			}
			string[] elements = message.Split( new char[] { '*' } );
			if( elements.Length != 2 || elements[ 1 ].Length != 2 )
				return;
			//元データのハッシュ値
			byte correctHash = 0;
			try {
				// A suffix that is not hex leaves correctHash at 0.
				correctHash = Convert.ToByte(elements[1], 16);
			} catch( System.FormatException ) {
			}
			//読み取ったデータから計算したハッシュ値
			byte hash = 0;
			int byteLength = elements[ 0 ].Length;
			byte[] bytes = new byte[ byteLength ];
			System.Text.Encoding.ASCII.GetBytes( elements[ 0 ], 0, byteLength, bytes, 0 );
			for( int index = 0; index < bytes.Length; index++ ) {
				hash ^= bytes[ index ];
			}
			string[] byteStrings = elements[ 0 ].ToUpper().Split( new char[] { ',' } );
		}

		/// <summary>
		/// A sender's entry is made on its first frame and keeps that frame's port. Each SPN value
		/// is (longdata &gt;&gt; startingPos) &amp; mask: startingPos 16 and length 8 turn 0xAB1234
		/// into 0xAB. Later frames overwrite the values.
		/// </summary>
		public void DecodeCanMessage( IsoCanMessage isoCanMessage ) {
			IsoCF isoCF;
			if( !cfTable.TryGetValue( isoCanMessage.sa, out isoCF ) ) {
				isoCF = new IsoCF();
				isoCF.address = isoCanMessage.sa;
				isoCF.port = isoCanMessage.port;
				cfTable.Add( isoCanMessage.sa, isoCF );
			}

			IsoPgnProperty isoPgnProperty;
			// An unknown PGN stops here, after the sender is registered.
			if( !pgnPropertyTable.TryGetValue( isoCanMessage.pgn, out isoPgnProperty ) )
				return;
			for( int index = 0; index < isoPgnProperty.spnPropertyTable.Count; index++ ) {
				IsoSpnProperty isoSpnProperty = isoPgnProperty.spnPropertyTable[ index ];
				IsoSpnValue isoSpnValue;
				if( !isoCF.spnValueTable.TryGetValue( isoSpnProperty.spn, out isoSpnValue ) ) {
					isoSpnValue = new IsoSpnValue();
					isoSpnValue.spnProperty = isoSpnProperty;
					isoCF.spnValueTable.Add( isoSpnProperty.spn, isoSpnValue );
				}
				isoSpnValue.value = ( isoCanMessage.longdata >> isoSpnProperty.startingPos ) & isoSpnProperty.mask;
			}
		}
	}
}
