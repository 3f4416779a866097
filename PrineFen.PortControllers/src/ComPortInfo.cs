/*
 * Holds one serial port's name and display description; equality and hashing use Name alone, so
 * ports compare by name.
 */
using System;

using PrineFen.CommonLibrary;
using Microsoft.Win32;
using System.Management;

namespace PrineFen.PortControllers
{
	public class ComPortInfo
    {
        public ComPortInfo(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }
        public string Description { get; }

        /// <summary>
        /// Description is ignored here, and the Name comparison is case-sensitive.
        /// </summary>
        public override bool Equals(object obj)
        {
            var port = obj as ComPortInfo;
            return port != null && port.Name.Equals(Name);
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode();
        }
    }
}
