/*
 * The custom settings a DTM is given at initialization: the init data string the frame passed.
 */
using Fdt.Dtm.CommonComponent.Contract;

namespace Fdt.Dtm.CommonComponent.Infrastructure
{
    public sealed class DtmCustomSettings : IDtmCustomSettings
    {
        private readonly string _DtmInitData;

        public DtmCustomSettings(string initData)
        {
            _DtmInitData = initData;
        }

        /// <summary>
        /// Gets the Init-Data in XML format.
        /// </summary>
        public string DtmInitData
        {
            get { return _DtmInitData; }
        }
    }
}
