// Stand-in for the FDT standard types of namespace Fdt.Datatypes (dataset formats, ProgIds, class references),
// written from their callers in this repository.

using System;

namespace Fdt.Datatypes
{
    public class DatasetFormat
    {
        public DatasetFormat(Guid id)
        {
            Id = id;
        }

        public Guid Id { get; private set; }
    }

    public class DatasetFormats
    {
        public DatasetFormat Used { get; set; }

        public FdtList<DatasetFormat> ReadSupported { get; set; }
    }

    public class ProgId
    {
        public ProgId(string progId)
        {
            Value = progId;
        }

        public string Value { get; private set; }
    }

    public class DynamicClassReference
    {
        public DynamicClassReference(Fdt.Deployment.AssemblyInfo assembly, string className)
        {
            Assembly = assembly;
            ClassName = className;
        }

        public Fdt.Deployment.AssemblyInfo Assembly { get; private set; }

        public string ClassName { get; private set; }
    }
}
