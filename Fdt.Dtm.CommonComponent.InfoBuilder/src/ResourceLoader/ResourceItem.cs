/*
 * Holds one parsed resource definition: a name that doubles as the FDT identifier, an optional
 * embedded reference or file location, an optional semantic, and the device type GUIDs it applies
 * to, where an empty list makes it generic.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fdt.Dtm.CommonComponent.InfoBuilder.ResourceLoader
{
    internal sealed class ResourceItem
    {
        internal ResourceItem(string name)
        {
            Name = name;
            DeviceTypeReferences = new List<Guid>();
        }

        internal IEnumerable<Guid> DeviceTypeReferences { get; private set; }

        internal void AddDeviceTypeReferences(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // Parts are separated by semicolons; any part that is not a valid GUID, including the
            // empty part from a trailing semicolon, makes new Guid throw FormatException.
            var guids = value.Split(';').Select(guid => new Guid(guid));
            ((List<Guid>)DeviceTypeReferences).AddRange(guids);
        }

        internal string ResourceReference { get; set; }

        internal string FileLocation { get; set; }

        internal ResourceItemSemantic Semantic { set; get; }

        internal string Name { get; private set; }

        internal string FdtIdentifier
        {
            get
            {
                return Name;
            }
        }
    }
}
