/*
 * Routed-event arguments that carry the previous and the new selected value as plain integers;
 * only code in this assembly can create them.
 */
using System;
using System.Windows;

public class SelectedDataChangedEventArgs : RoutedEventArgs
{
    internal SelectedDataChangedEventArgs(int removedData, int addedData)
        : base()
    {
        RemovedData = removedData;
        AddedData = addedData;
    }

    public Int32 AddedData { get; private set; }

    public Int32 RemovedData { get; private set; }
}
