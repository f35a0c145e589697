// Stand-in for GoKit's ColorTweenProperty: animates a Color field or property of any target,
// found by name through reflection (e.g. "color" on an Image).
using System;
using System.Reflection;
using UnityEngine;

public class ColorTweenProperty : AbstractTweenProperty
{
    private const BindingFlags MemberFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    private readonly string propertyName;
    private readonly Color endValueSetting;
    private object target;
    private PropertyInfo property;
    private FieldInfo field;
    private Color startValue;
    private Color endValue;

    public ColorTweenProperty(string propertyName, Color endValue, bool isRelative = false) : base(isRelative)
    {
        this.propertyName = propertyName;
        endValueSetting = endValue;
    }

    public override bool validateTarget(object target)
    {
        return target != null && (FindProperty(target.GetType()) != null || FindField(target.GetType()) != null);
    }

    /// <summary>
    /// The most derived readable and writable Color property of that name.
    /// </summary>
    private PropertyInfo FindProperty(Type type)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            PropertyInfo found = t.GetProperty(propertyName, MemberFlags);
            if (found != null && found.PropertyType == typeof(Color) && found.CanRead && found.CanWrite)
            {
                return found;
            }
        }
        return null;
    }

    private FieldInfo FindField(Type type)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo found = t.GetField(propertyName, MemberFlags);
            if (found != null && found.FieldType == typeof(Color))
            {
                return found;
            }
        }
        return null;
    }

    public override void prepareForUse()
    {
        target = _ownerTween.target;
        property = FindProperty(target.GetType());
        field = property == null ? FindField(target.GetType()) : null;
        startValue = property != null ? (Color)property.GetValue(target) : (Color)field.GetValue(target);
        endValue = _isRelative
            ? new Color(startValue.r + endValueSetting.r, startValue.g + endValueSetting.g, startValue.b + endValueSetting.b, startValue.a + endValueSetting.a)
            : endValueSetting;
    }

    public override void tick(float totalElapsedTime)
    {
        float t = easedTime(totalElapsedTime);
        Color value = new Color(
            startValue.r + (endValue.r - startValue.r) * t,
            startValue.g + (endValue.g - startValue.g) * t,
            startValue.b + (endValue.b - startValue.b) * t,
            startValue.a + (endValue.a - startValue.a) * t);
        if (property != null)
        {
            property.SetValue(target, value);
        }
        else
        {
            field.SetValue(target, value);
        }
    }

    public override bool Equals(object obj)
    {
        ColorTweenProperty other = obj as ColorTweenProperty;
        return other != null && other.propertyName == propertyName;
    }

    public override int GetHashCode()
    {
        return propertyName == null ? 0 : propertyName.GetHashCode();
    }
}
