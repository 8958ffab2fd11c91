/*
 * Enums that name the kinds of JSON value and choose double or single precision for floats.
 */
using System;

namespace YMMJSONUtils
{
    public enum JObjectKind
    {
        Object,
        Array,
        String,
        Number,
        Boolean,
        Null
    }
    
    public enum FloatSize
    {
        Double,
        Single,
    }
}
