/*
 * Declares a custom attribute whose constructor takes one string and discards it.
 */
using System;
using Microsoft.Win32;
using System.Media;
using System.Windows;
using System.Windows.Controls;

namespace App.Metadata
{
    public class AssemblyInfoAttribute : Attribute
    {
        public AssemblyInfoAttribute(string str)
        {
        }
    }
}
