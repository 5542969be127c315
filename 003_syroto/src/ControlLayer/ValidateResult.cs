/*
 * Describes one failed check of a named property on an object. The constructor finds the public
 * property by name through reflection, keeps the object and reads the property's current value
 * through Tools.GetMemberValue. When no message was given, ErrorMessage builds a German default
 * from that value and the property name.
 */
using System;
using System.Reflection;
using syroto.Utils;

namespace syroto.ControlLayer
{
    public class ValidateResult
    {
        private string errorMessage;
        public string ErrorMessage
        {
            get
            {
                // Only a null message triggers the generated text; an empty string counts as a
                // given message and is returned unchanged.
                if (errorMessage == null) {
                    if (MemberInfo != null) {
                        return String.Format("Der Wert {0} des Attributes {1} liegt außerhalb des erlaubten Bereichs.", Value, MemberInfo.Name);
                    } else {
                        return "Der Wert eines Attributes liegt außerhalb des erlaubten Bereichs.";
                    }
                } else {
                    return errorMessage;
                }
            }
            set
            {
                errorMessage = value;
            }
        }
        public MemberInfo MemberInfo;
        public object Value;
        public object Parent;

        public bool Handled;

        public ValidateResult() {
        }

        public ValidateResult(object parent, string attributeName, string errorMessage) {

            this.errorMessage = errorMessage;

            if (parent != null) {
                // GetProperty finds only public properties, so a field or a non-public property of
                // that name leaves MemberInfo null, and the constructor then throws below; a null
                // parent throws the same way.
                this.MemberInfo = parent.GetType().GetProperty(attributeName);
            }

            Parent = parent;

            if (MemberInfo != null) {
                try {
                    this.Value = Tools.GetMemberValue(parent, MemberInfo);
                } catch (Exception ex) {
                    // Only the message of the caught exception is carried into the new one; the
                    // caught exception is not attached as inner exception.
                    throw new Exception("Unable to create ValidateResult object: failed to extract attribute value: " + ex.Message);
                }
            } else {
                throw new Exception(String.Format("Unable to create ValidateResult object: can not find attribute {0}", attributeName));
            }
        }
    }
}
