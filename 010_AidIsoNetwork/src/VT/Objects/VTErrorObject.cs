/*
 * Stands in for a VT object that could not be decoded, keeping its claimed byte size so that sizes
 * still add up across the data. Each instance takes the next negative ID from a static counter
 * shared by all instances (-1, then -2, and so on), and VTObject's ObjectID setter allows negative
 * values only for this type. The second constructor also records an object-size ValidationResult
 * in the given list. Serializing writes nothing.
 */
using System;
using System.Collections.Generic;

namespace Aid.IsoNetwork.VT.Objects
{
	/// <summary>
	/// KeyBindings や StringVariable オブジェクトのサイズ定義エラーやサポートされていないオブジェクトタイプを検出したときに使用するエラーオブジェクト．
	/// 指定したサイズとして利用することで，ワーキングセット上のすべてのオブジェクトサイズの合計が想定したサイズと一致することを期待する．
	/// 常に無効なオブジェクト ID (-1 から下向き)を指定される．
	/// DPD 9.7 Annex F の "Error State"
	/// </summary>
	public class VTErrorObject : VTObject
	{
		/// <summary>
		/// 無効なオブジェクト番号．
		/// DPD 9.7 Annex F の"Error State"
		/// </summary>
		private static int errorObjectID = -1;

		private int binarySize;

		public VTErrorObject(int binarySize, VTErrorObjectErrorType error, string description) :
			base(VTObjectType.Error)
		{
			// The counter is static and is not reset anywhere in this class, so IDs keep falling
			// across every decode in the process.
			this.ObjectID = errorObjectID;
			errorObjectID--;
			this.binarySize = binarySize;
			this.Error = error;
			this.Description = description;
		}

		public VTErrorObject(int binarySize, VTErrorObjectErrorType error, string vtObjectName, int startIndex, List<ValidationResult> validationResultList) :
			base(VTObjectType.Error)
		{
			this.ObjectID = errorObjectID;
			errorObjectID--;
			this.binarySize = binarySize;
			this.Error = error;
			// The start offset is shown in decimal and in hex, so 300 appears as 300:0x12C.
			this.Description = string.Format("Object size error occured at address ({0}:0x{0:X}). The object replaced by ErrorObject.", startIndex);
			validationResultList.Add(new ValidationResult(this, ValidationResult.ResultType.ObjectSizeError, vtObjectName, this.Description));
		}

		public VTErrorObjectErrorType Error
		{
			get;
			private set;
		}

		/// <summary>
		/// このエラーオブジェクトがエラーオブジェクトになった理由についての説明．
		/// </summary>
		public string Description
		{
			get;
			private set;
		}

		/// <summary>
		/// This returns the size given at construction, even though AppendBinaryData writes no
		/// bytes.
		/// </summary>
		public override int BinarySize
		{
			get
			{
				return this.binarySize;
			}
		}

		public override void AppendBinaryData(List<byte> binaryData)
		{
            // エラーオブジェクトは無効データであり VT に転送できないため、何も出力しない。
		}
	}
}
