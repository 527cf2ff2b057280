/*
 * Records one validation finding: the object it concerns, a ResultType category, the property name
 * and a caption. All values are fixed by the constructor, since the setters are private. The
 * decoders in this namespace take a List of these and pass it down to their helpers.
 */
using Aid.IsoNetwork.VT.Objects;

namespace Aid.IsoNetwork.VT
{
    public class ValidationResult
    {
        public enum ResultType
        {
            ObjectTypeIDError,
            ObjectIDError,
            ObjectSizeError,
            ObjectValueError,
            ObjectRuleError
        }

        public ValidationResult(VTObject vtObject, ResultType result, string propertyName, string caption)
        {
            this.VTObject = vtObject;
            this.Result = result;
            this.PropertyName = propertyName;
            this.Caption = caption;
        }

        public VTObject VTObject
        {
            get;
            private set;
        }

        public string PropertyName
        {
            get;
            private set;
        }

        public string Caption
        {
            get;
            private set;
        }

        public ResultType Result
        {
            get;
            private set;
        }
    }
}
