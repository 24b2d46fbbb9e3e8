// Stand-in for the maker's own TLV transport library, which no registry serves: only the attribute
// types that CardDispenserServiceCore's request classes are marked with, and the enum value they
// take. Nothing in the product serializes TLV; the requests travel as JSON.
using System;

namespace Orbita.Transport.DataStructures
{
    /// <summary>Marks a class as an object of the TLV transport.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class OrbitaTlvObjectAttribute : Attribute
    {
    }

    /// <summary>How a DateTime field travels in the TLV transport.</summary>
    public enum DateTimeSerializationMode
    {
        TotalSeconds
    }

    /// <summary>Marks a DateTime field with the way it travels.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class DateTimeSerializationAttribute : Attribute
    {
        public DateTimeSerializationAttribute(DateTimeSerializationMode mode)
        {
        }
    }
}
