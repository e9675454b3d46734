using System;

namespace CalvaNor.Internal {
    /// <summary>
    /// For serialization by field position to string: Contains the field's position.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FieldPosAttribute : Attribute {
        public readonly int Pos;
        /// <summary>
        /// The position orders the field within the serialized string. A value of -1 is reserved by
        /// FieldIgnoredAttribute to mean "not serialized".
        /// </summary>
        public FieldPosAttribute(int pos) {
            Pos = pos;
        }
    }

    /// <summary>
    /// For serialization by field position to string: Contains the string field's position.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class StringFieldPosAttribute : FieldPosAttribute {
        /// <summary>
        /// The number of characters of this string field to be serialized.
        /// </summary>
        public readonly int Length;
        /// <summary>
        /// The number of bytes per string character.</summary>
        public readonly int BytesPerChar;

        /// <summary>
        /// Length counts characters, not bytes. The space the field takes is Length times
        /// BytesPerChar, for example 10 characters at 2 bytes per char give 20 bytes.
        /// </summary>
        public StringFieldPosAttribute(int pos, int length, int bytesPerChar) : base(pos) {
            BytesPerChar = bytesPerChar;
            Length = length;
        }
    }

    /// <summary>
    /// For serialization by field position to string: Contains the bool field's position.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class BoolFieldPosAttribute : FieldPosAttribute {
        public readonly int LengthForBool;
        /// <summary>
        /// lengthForBool is the fixed width given to a bool field in the serialized string.
        /// </summary>
        public BoolFieldPosAttribute(int pos, int lengthForBool) : base(pos) {
            LengthForBool = lengthForBool;
        }
    }

    /// <summary>
    /// For serialization by field position to string: Contains the array field's position.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ArrayFieldPosAttribute : FieldPosAttribute {
        public readonly int ArrayLength;
        /// <summary>
        /// arrayLength fixes how many elements of the array field are serialized.
        /// </summary>
        public ArrayFieldPosAttribute(int pos, int arrayLength) : base(pos) {
            ArrayLength = arrayLength;
        }
    }

    /// <summary>
    /// For serialization by field position to string: Marks a field as ignored (position -1).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FieldIgnoredAttribute : FieldPosAttribute {
        /// <summary>
        /// The position -1 marks the field as skipped. Real fields must not use -1 as their
        /// position.
        /// </summary>
        public FieldIgnoredAttribute() : base(-1) {
        }
    }
}
