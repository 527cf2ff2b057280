namespace Aid.IsoNetwork.VT.Objects
{
    /// <summary>
    /// This byte value specifies the type of object this definition describes according to table B.20.
    /// </summary>
    public enum VTObjectType : int
    {
        /// <summary>
        /// -1 lies outside the byte range of a real type code and is used only as an in-program
        /// marker.
        /// </summary>
        Error = -1,
        WorkingSet = 0,
        DataMask = 1,
        AlarmMask = 2,
        Container = 3,
        //Added in VT version4
        WindowMask = 34,
        SoftKeyMask = 4,
        Key = 5,
        Button = 6,
        //Added in VT version4
        KeyGroup = 35,
        InputBoolean = 7,
        InputString = 8,
        InputNumber = 9,
        InputList = 10,
        OutputString = 11,
        OutputNumber = 12,
        //Added in VT version4
        OutputList = 37,
        OutputLine = 13,
        OutputRectangle = 14,
        OutputEllipse = 15,
        OutputPolygon = 16,
        OutputMeter = 17,
        OutputLinearBarGraph = 18,
        OutputArchedBarGraph = 19,
        //Added in VT version4
        GraphicsContext = 36,
        //Added in VT version5
        Animation = 44,
        PictureGraphic = 20,
        NumberVariable = 21,
        StringVariable = 22,
        FontAttributes = 23,
        LineAttributes = 24,
        FillAttributes = 25,
        InputAttributes = 26,
        //Added in VT version4
        ExtendedInputAttributes = 38,
        ColourMap = 39,
        //Added in VT version4
        ObjectLabelReferenceList = 40,
        ObjectPointer = 27,
        //Added in VT version4
        ExternalObjectDefinition = 41,
        //Added in VT version4
        ExternalReferneceName = 42,
        //Added in VT version4
        ExternalObjectPointer = 43,
        Macro = 28,
        AuxiliaryFunctionType1 = 29,
        AuxiliaryInputType1 = 30,
        AuxiliaryFunctionType2 = 31,
        AuxiliaryInputType2 = 32,
        AuxiliaryControlDesignatorType2ObjectPointer = 33,

        /// <summary>
        /// This shares 0xF0 with ManufacturerDefinedObject240, so converting 0xF0 to a name may
        /// return either member.
        /// </summary>
        ManufacturerDefinedObjects = 0xF0,
        ManufacturerDefinedObject240 = 0xF0,
        ManufacturerDefinedObject241 = 0xF1,
        ManufacturerDefinedObject242 = 0xF2,
        ManufacturerDefinedObject243 = 0xF3,
        ManufacturerDefinedObject244 = 0xF4,
        ManufacturerDefinedObject245 = 0xF5,
        ManufacturerDefinedObject246 = 0xF6,
        ManufacturerDefinedObject247 = 0xF7,
        ManufacturerDefinedObject248 = 0xF8,
        ManufacturerDefinedObject249 = 0xF9,
        ManufacturerDefinedObject250 = 0xFA,
        ManufacturerDefinedObject251 = 0xFB,
        ManufacturerDefinedObject252 = 0xFC,
        ManufacturerDefinedObject253 = 0xFD,
        ManufacturerDefinedObject254 = 0xFE,
        /// <summary>
        /// 0xFF is reserved, and codes 45 to 239 have no member.
        /// </summary>
        Reserved = 0xFF,
    }
}
