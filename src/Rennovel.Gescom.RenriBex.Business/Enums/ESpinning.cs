/*
 * Spinning kind, simple or double, numbered 1 and 2 with display descriptions.
 */
using System;
using System.ComponentModel;

namespace Rennovel.Gescom.RenriBex.Enums
{
    public enum ESpinning
    {
        [Description("Simple")]
        Simple = 1,
        [Description("Double")]
        Double = 2,
    }
}
