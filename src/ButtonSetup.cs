/*
 * Serializable pair of button label text and color, editable in the inspector.
 */
using System;
using UnityEngine;

[Serializable]
public class ButtonSetup
{
    public string Text;
    public Color Color;
}
