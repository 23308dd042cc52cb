/*
 * Event data carrying one sales document line, given at construction and replaceable later through
 * the CurrentLine setter.
 */
using System;
using Rennovel.Framework.Models.Classes;

namespace Rennovel.Gescom.RenriBex.ViewModels.Extensions.CustomEventArgs;

public class PianoCreatedEventArgs : EventArgs
{
    private SalesDocumentLine _currentLine;

    public PianoCreatedEventArgs(SalesDocumentLine currentLine)
    {
        _currentLine = currentLine;
    }

    public SalesDocumentLine CurrentLine
    {
        get => _currentLine;
        set => _currentLine = value;
    }
}
