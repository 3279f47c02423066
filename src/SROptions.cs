/*
 * Provides one shared options object with a debug action and a property-change event. Current
 * always returns the same static instance. The nested attributes only store a range, an increment,
 * a sort priority or a display name for whatever code reads them.
 */
using UnityEngine;
using System;
using System.ComponentModel;

public class SROptions
{
    private static readonly SROptions _current = new SROptions();

    public static SROptions Current
    {
        get { return _current; }
    }

    public event SROptionsPropertyChanged PropertyChanged;
    public void OnPropertyChanged(string propertyName)
    {
        // The event is raised only when a handler is subscribed, and it receives the given
        // property name.
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }
    }
    #region Debug

    [Category("Debug")]
    public void ToggleRotundaSharedScreenWorldMapDebug()
    {
        RotundaSharedScreenWorldMap.debugRender = !RotundaSharedScreenWorldMap.debugRender;
    }
    #endregion

    #region nested classes
    /// <summary>
    /// Allowed only on properties; the constructor stores min and max as given, without checking
    /// their order.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : System.Attribute
    {
        public readonly double Max;
        public readonly double Min;

        public NumberRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : System.Attribute
    {
        public readonly double Increment;
        public IncrementAttribute(double increment)
        {
            Increment = increment;
        }
    }

    /// <summary>
    /// Allowed on both properties and methods, as is DisplayNameAttribute below.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : System.Attribute
    {
        public readonly int SortPriority;
        public SortAttribute(int priority)
        {
            SortPriority = priority;
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : System.Attribute
    {
        public readonly string Name;
        public DisplayNameAttribute(string name)
        {
            Name = name;
        }
    }
    #endregion
}
