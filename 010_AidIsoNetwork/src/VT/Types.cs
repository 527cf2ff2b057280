/*
 * Declares one small message type per virtual-terminal exchange. Each type derives from
 * VTMessageBase and holds no data of its own. Every constructor only fills in four inherited
 * properties: FunctionCode, Direction, AllowedInMacro and Version. Most codes come as a pair of
 * classes with the same FunctionCode and Version but opposite Direction, so the code alone does
 * not identify a class and any lookup needs Direction as well. Codes 165 to 190 start at the ECU
 * and the reply comes back from the VT, while codes 0 to 10 start at the VT. A few codes have a
 * single class, sent to a global destination or with no reply type, and AllowedInMacro is true
 * only on some ECU-to-VT commands.
 */
using System;

namespace Aid.IsoNetwork.VT
{
	public class ChangeChildLocationCommand : VTMessageBase
	{
		public ChangeChildLocationCommand()
		{
			// The base constructor runs before this body, so these four assignments replace
			// whatever defaults VTMessageBase sets. Every constructor in this file sets all four,
			// and leaving one out would keep the base default for that property.
			FunctionCode = 165;
			// Direction is the only value that separates this class from
			// ChangeChildLocationResponse, which repeats code 165 with VTToEcu.
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			// Both classes of a pair always carry the same Version; codes 165 to 180 all use 2.
			Version = 2;
		}
	}
	/// <summary>
	/// Every VTToEcu class in this file keeps AllowedInMacro false, even when its command sets it
	/// true; for example, 165 is true on the command and false here.
	/// </summary>
	public class ChangeChildLocationResponse : VTMessageBase
	{
		public ChangeChildLocationResponse()
		{
			FunctionCode = 165;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Code 180 is declared right after 165, so declaration order is not numeric order; 179 and the
	/// 189/190 pair ahead of 181 show the same thing.
	/// </summary>
	public class ChangeChildPositionCommand : VTMessageBase
	{
		public ChangeChildPositionCommand()
		{
			FunctionCode = 180;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeChildPositionResponse : VTMessageBase
	{
		public ChangeChildPositionResponse()
		{
			FunctionCode = 180;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeSizeCommand : VTMessageBase
	{
		public ChangeSizeCommand()
		{
			FunctionCode = 166;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeSizeResponse : VTMessageBase
	{
		public ChangeSizeResponse()
		{
			FunctionCode = 166;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeBackgroundColourCommand : VTMessageBase
	{
		public ChangeBackgroundColourCommand()
		{
			FunctionCode = 167;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeBackgroundColourResponse : VTMessageBase
	{
		public ChangeBackgroundColourResponse()
		{
			FunctionCode = 167;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Code 168 is the ECU-started numeric change; the VT-started counterpart is
	/// VTChangeNumericValueMessage at code 5, so the two share a purpose but no code.
	/// </summary>
	public class ChangeNumericValueCommand : VTMessageBase
	{
		public ChangeNumericValueCommand()
		{
			FunctionCode = 168;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeNumericValueResponse : VTMessageBase
	{
		public ChangeNumericValueResponse()
		{
			FunctionCode = 168;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Code 179 sits between 168 and 169 in the file and, like its neighbours, is macro-allowed at
	/// Version 2.
	/// </summary>
	public class ChangeStringValueCommand : VTMessageBase
	{
		public ChangeStringValueCommand()
		{
			FunctionCode = 179;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeStringValueResponse : VTMessageBase
	{
		public ChangeStringValueResponse()
		{
			FunctionCode = 179;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeEndPointCommand : VTMessageBase
	{
		public ChangeEndPointCommand()
		{
			FunctionCode = 169;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeEndPointResponse : VTMessageBase
	{
		public ChangeEndPointResponse()
		{
			FunctionCode = 169;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeFontAttributesCommand : VTMessageBase
	{
		public ChangeFontAttributesCommand()
		{
			FunctionCode = 170;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeFontAttributesResponse : VTMessageBase
	{
		public ChangeFontAttributesResponse()
		{
			FunctionCode = 170;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeLineAttributesCommand : VTMessageBase
	{
		public ChangeLineAttributesCommand()
		{
			FunctionCode = 171;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeLineAttributesResponse : VTMessageBase
	{
		public ChangeLineAttributesResponse()
		{
			FunctionCode = 171;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeFillAttributesCommand : VTMessageBase
	{
		public ChangeFillAttributesCommand()
		{
			FunctionCode = 172;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeFillAttributesResponse : VTMessageBase
	{
		public ChangeFillAttributesResponse()
		{
			FunctionCode = 172;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Code 173 also has a VT-started counterpart, VTChangeActiveMaskMessage at code 6; the same
	/// split holds for soft key masks at 174 and 7 and string values at 179 and 8.
	/// </summary>
	public class ChangeActiveMaskCommand : VTMessageBase
	{
		public ChangeActiveMaskCommand()
		{
			FunctionCode = 173;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeActiveMaskResponse : VTMessageBase
	{
		public ChangeActiveMaskResponse()
		{
			FunctionCode = 173;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeSoftKeyMaskCommand : VTMessageBase
	{
		public ChangeSoftKeyMaskCommand()
		{
			FunctionCode = 174;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeSoftKeyMaskResponse : VTMessageBase
	{
		public ChangeSoftKeyMaskResponse()
		{
			FunctionCode = 174;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeAttributeCommand : VTMessageBase
	{
		public ChangeAttributeCommand()
		{
			FunctionCode = 175;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeAttributeResponse : VTMessageBase
	{
		public ChangeAttributeResponse()
		{
			FunctionCode = 175;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangePriorityCommand : VTMessageBase
	{
		public ChangePriorityCommand()
		{
			FunctionCode = 176;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangePriorityResponse : VTMessageBase
	{
		public ChangePriorityResponse()
		{
			FunctionCode = 176;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ChangeListItemCommand : VTMessageBase
	{
		public ChangeListItemCommand()
		{
			FunctionCode = 177;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 2;
		}
	}
	public class ChangeListItemResponse : VTMessageBase
	{
		public ChangeListItemResponse()
		{
			FunctionCode = 177;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Unlike the change commands around it, this ECU-to-VT command keeps AllowedInMacro false; it
	/// is the only code from 165 to 184 whose command side is not macro-allowed.
	/// </summary>
	public class DeleteObjectPoolCommand : VTMessageBase
	{
		public DeleteObjectPoolCommand()
		{
			FunctionCode = 178;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class DeleteObjectPoolResponse : VTMessageBase
	{
		public DeleteObjectPoolResponse()
		{
			FunctionCode = 178;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Version rises to 4 here and stays 4 for 181 to 187, 189 and 190; within that run only 188
	/// differs, at 5.
	/// </summary>
	public class LockUnlockMaskCommand : VTMessageBase
	{
		public LockUnlockMaskCommand()
		{
			FunctionCode = 189;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 4;
		}
	}
	public class LockUnlockMaskResponse : VTMessageBase
	{
		public LockUnlockMaskResponse()
		{
			FunctionCode = 189;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	public class ExecuteMacroCommand : VTMessageBase
	{
		public ExecuteMacroCommand()
		{
			FunctionCode = 190;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 4;
		}
	}
	public class ExecuteMacroResponse : VTMessageBase
	{
		public ExecuteMacroResponse()
		{
			FunctionCode = 190;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	public class ChangeObjectLabelCommand : VTMessageBase
	{
		public ChangeObjectLabelCommand()
		{
			FunctionCode = 181;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 4;
		}
	}
	public class ChangeObjectLabelResponse : VTMessageBase
	{
		public ChangeObjectLabelResponse()
		{
			FunctionCode = 181;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	public class ChangePolygonPointCommand : VTMessageBase
	{
		public ChangePolygonPointCommand()
		{
			FunctionCode = 182;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 4;
		}
	}
	public class ChangePolygonPointResponse : VTMessageBase
	{
		public ChangePolygonPointResponse()
		{
			FunctionCode = 182;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	public class ChangePolygonScaleCommand : VTMessageBase
	{
		public ChangePolygonScaleCommand()
		{
			FunctionCode = 183;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 4;
		}
	}
	public class ChangePolygonScaleResponse : VTMessageBase
	{
		public ChangePolygonScaleResponse()
		{
			FunctionCode = 183;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	public class GraphicsContextCommand : VTMessageBase
	{
		public GraphicsContextCommand()
		{
			FunctionCode = 184;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 4;
		}
	}
	public class GraphicsContextResponse : VTMessageBase
	{
		public GraphicsContextResponse()
		{
			FunctionCode = 184;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	/// <summary>
	/// Code 185 is a query whose command side keeps AllowedInMacro false, one of only three codes
	/// from 165 to 190 like that, together with 178 and 187.
	/// </summary>
	public class GetAttributeValueMessage : VTMessageBase
	{
		public GetAttributeValueMessage()
		{
			FunctionCode = 185;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	public class GetAttributeValueResponse : VTMessageBase
	{
		public GetAttributeValueResponse()
		{
			FunctionCode = 185;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	/// <summary>
	/// Code 186 is macro-allowed, while its neighbours 185 and 187 are not.
	/// </summary>
	public class SelectColourMapCommand : VTMessageBase
	{
		public SelectColourMapCommand()
		{
			FunctionCode = 186;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 4;
		}
	}
	public class SelectColourMapResponse : VTMessageBase
	{
		public SelectColourMapResponse()
		{
			FunctionCode = 186;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	/// <summary>
	/// This is the only EcuToGlobal class that has a reply class; IdentifyVTResponse returns on
	/// code 187 as VTToEcu.
	/// </summary>
	public class IdentifyVTMessage : VTMessageBase
	{
		public IdentifyVTMessage()
		{
			FunctionCode = 187;
			Direction = VTMessageDirection.EcuToGlobal;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	public class IdentifyVTResponse : VTMessageBase
	{
		public IdentifyVTResponse()
		{
			FunctionCode = 187;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	/// <summary>
	/// Code 188 is set to Version 5, one higher than 189 and 190, yet it stays macro-allowed like
	/// them.
	/// </summary>
	public class ExecuteExtendedMacroCommand : VTMessageBase
	{
		public ExecuteExtendedMacroCommand()
		{
			FunctionCode = 188;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = true;
			Version = 5;
		}
	}
	public class ExecuteExtendedMacroResponse : VTMessageBase
	{
		public ExecuteExtendedMacroResponse()
		{
			FunctionCode = 188;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 5;
		}
	}
	/// <summary>
	/// Code 253 exists in both directions as two separately named classes with equal Version 5, and
	/// only Direction tells them apart.
	/// </summary>
	public class UnsupportedVTFunctionMessage : VTMessageBase
	{
		public UnsupportedVTFunctionMessage()
		{
			FunctionCode = 253;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 5;
		}
	}
	public class VTUnsupportedVTFunctionMessage : VTMessageBase
	{
		public VTUnsupportedVTFunctionMessage()
		{
			FunctionCode = 253;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 5;
		}
	}
	/// <summary>
	/// This is the only class with Direction VTToGlobal, and it has no reply class; its Version is
	/// 2, while its neighbour 253 uses 5.
	/// </summary>
	public class VTStatusMessage : VTMessageBase
	{
		public VTStatusMessage()
		{
			FunctionCode = 254;
			Direction = VTMessageDirection.VTToGlobal;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Code 255 has only this ECU-to-VT class and no response type.
	/// </summary>
	public class WorkingSetMaintenanceMessage : VTMessageBase
	{
		public WorkingSetMaintenanceMessage()
		{
			FunctionCode = 255;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// From here to code 10 the roles are reversed: the Message class goes VTToEcu and its Response
	/// goes EcuToVT, so code 0 is started by the VT and answered by the ECU.
	/// </summary>
	public class SoftKeyActivationMessage : VTMessageBase
	{
		public SoftKeyActivationMessage()
		{
			FunctionCode = 0;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// This class is EcuToVT like the change commands, yet AllowedInMacro is false, so Direction
	/// alone does not decide that flag.
	/// </summary>
	public class SoftKeyActivationResponse : VTMessageBase
	{
		public SoftKeyActivationResponse()
		{
			FunctionCode = 0;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ButtonActivationMessage : VTMessageBase
	{
		public ButtonActivationMessage()
		{
			FunctionCode = 1;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class ButtonActivationResponse : VTMessageBase
	{
		public ButtonActivationResponse()
		{
			FunctionCode = 1;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class PointingEventMessage : VTMessageBase
	{
		public PointingEventMessage()
		{
			FunctionCode = 2;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class PointingEventResponse : VTMessageBase
	{
		public PointingEventResponse()
		{
			FunctionCode = 2;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTSelectInputObjectMessage : VTMessageBase
	{
		public VTSelectInputObjectMessage()
		{
			FunctionCode = 3;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTSelectInputObjectResponse : VTMessageBase
	{
		public VTSelectInputObjectResponse()
		{
			FunctionCode = 3;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTESCMessage : VTMessageBase
	{
		public VTESCMessage()
		{
			FunctionCode = 4;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTESCResponse : VTMessageBase
	{
		public VTESCResponse()
		{
			FunctionCode = 4;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Code 5 is the reverse partner of ChangeNumericValueCommand at 168, and the same Version 2 is
	/// used on both.
	/// </summary>
	public class VTChangeNumericValueMessage : VTMessageBase
	{
		public VTChangeNumericValueMessage()
		{
			FunctionCode = 5;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTChangeNumericValueResponse : VTMessageBase
	{
		public VTChangeNumericValueResponse()
		{
			FunctionCode = 5;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTChangeActiveMaskMessage : VTMessageBase
	{
		public VTChangeActiveMaskMessage()
		{
			FunctionCode = 6;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTChangeActiveMaskResponse : VTMessageBase
	{
		public VTChangeActiveMaskResponse()
		{
			FunctionCode = 6;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTChangeSoftKeyMaskMessage : VTMessageBase
	{
		public VTChangeSoftKeyMaskMessage()
		{
			FunctionCode = 7;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTChangeSoftKeyMaskResponse : VTMessageBase
	{
		public VTChangeSoftKeyMaskResponse()
		{
			FunctionCode = 7;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTChangeStringValueMessage : VTMessageBase
	{
		public VTChangeStringValueMessage()
		{
			FunctionCode = 8;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class VTChangeStringValueResponse : VTMessageBase
	{
		public VTChangeStringValueResponse()
		{
			FunctionCode = 8;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Code 9 is the first VT-started message at Version 4; codes 0 to 8 are all at 2.
	/// </summary>
	public class VTOnUserLayoutHideShowMessage : VTMessageBase
	{
		public VTOnUserLayoutHideShowMessage()
		{
			FunctionCode = 9;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	public class VTOnUserLayoutHideShowResponse : VTMessageBase
	{
		public VTOnUserLayoutHideShowResponse()
		{
			FunctionCode = 9;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	/// <summary>
	/// Code 10 has only this VT-to-ECU class and no response class, unlike codes 0 to 9.
	/// </summary>
	public class VTControlAudioSignalTerminationMessage : VTMessageBase
	{
		public VTControlAudioSignalTerminationMessage()
		{
			FunctionCode = 10;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 4;
		}
	}
	/// <summary>
	/// The auxiliary assignment pairs at 32 and 36, and the enable pair at 37, start at the VT even
	/// though their classes end in Command. Their responses go back EcuToVT, so the name suffixes
	/// do not show direction.
	/// </summary>
	public class AuxiliaryAssignmentType1Command : VTMessageBase
	{
		public AuxiliaryAssignmentType1Command()
		{
			FunctionCode = 32;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	public class AuxiliaryAssignmentType1Response : VTMessageBase
	{
		public AuxiliaryAssignmentType1Response()
		{
			FunctionCode = 32;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Code 33, like 35 and 38 below, is ECU-to-global and has no reply class.
	/// </summary>
	public class AuxiliaryInputType1Status : VTMessageBase
	{
		public AuxiliaryInputType1Status()
		{
			FunctionCode = 33;
			Direction = VTMessageDirection.EcuToGlobal;
			AllowedInMacro = false;
			Version = 2;
		}
	}
	/// <summary>
	/// Version 3 is used only by codes 34 to 38; 32 and 33 stay at 2 and 39 is 5.
	/// </summary>
	public class AuxiliaryAssignmentType2Command : VTMessageBase
	{
		public AuxiliaryAssignmentType2Command()
		{
			FunctionCode = 36;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 3;
		}
	}
	public class AuxiliaryAssignmentType2Response : VTMessageBase
	{
		public AuxiliaryAssignmentType2Response()
		{
			FunctionCode = 36;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 3;
		}
	}
	/// <summary>
	/// Code 34 runs the opposite way from 32 and 36: the ECU sends the command and the VT responds.
	/// </summary>
	public class PreferredAssignmentCommand : VTMessageBase
	{
		public PreferredAssignmentCommand()
		{
			FunctionCode = 34;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 3;
		}
	}
	public class PreferredAssignmentResponse : VTMessageBase
	{
		public PreferredAssignmentResponse()
		{
			FunctionCode = 34;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 3;
		}
	}
	public class AuxiliaryInputType2StatusMessage : VTMessageBase
	{
		public AuxiliaryInputType2StatusMessage()
		{
			FunctionCode = 38;
			Direction = VTMessageDirection.EcuToGlobal;
			AllowedInMacro = false;
			Version = 3;
		}
	}
	/// <summary>
	/// Code 35 is declared after 38, so codes 34 to 39 are also out of numeric order in the file.
	/// </summary>
	public class AuxiliaryInputType2MaintenanceMessage : VTMessageBase
	{
		public AuxiliaryInputType2MaintenanceMessage()
		{
			FunctionCode = 35;
			Direction = VTMessageDirection.EcuToGlobal;
			AllowedInMacro = false;
			Version = 3;
		}
	}
	/// <summary>
	/// Code 37 is another VT-started command and pairs with the EcuToVT response below at the same
	/// Version 3.
	/// </summary>
	public class AuxiliaryInputStatusType2EnableCommand : VTMessageBase
	{
		public AuxiliaryInputStatusType2EnableCommand()
		{
			FunctionCode = 37;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 3;
		}
	}
	public class AuxiliaryInputStatusType2EnableResponse : VTMessageBase
	{
		public AuxiliaryInputStatusType2EnableResponse()
		{
			FunctionCode = 37;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 3;
		}
	}
	/// <summary>
	/// Code 39 is ECU-to-VT but not macro-allowed, and it completes the three Version 5 codes with
	/// 188 and 253.
	/// </summary>
	public class AuxiliaryCapabilitiesRequest : VTMessageBase
	{
		public AuxiliaryCapabilitiesRequest()
		{
			FunctionCode = 39;
			Direction = VTMessageDirection.EcuToVT;
			AllowedInMacro = false;
			Version = 5;
		}
	}
	/// <summary>
	/// This class matches its request at Version 5 and, like every VTToEcu class here, keeps
	/// AllowedInMacro false.
	/// </summary>
	public class AuxiliaryCapabilitiesResponse : VTMessageBase
	{
		public AuxiliaryCapabilitiesResponse()
		{
			FunctionCode = 39;
			Direction = VTMessageDirection.VTToEcu;
			AllowedInMacro = false;
			Version = 5;
		}
	}
}
