/*
 * Holds an image reader and a mapping set by initData, and builds the customer-default image from
 * them only on the first getCustImage call, caching it until initData or clear resets the state.
 */
using System.Windows.Forms;
using WeldaRex.mmi_mapping;
using WeldaRex.ota_rd;
using WeldaRex.enum_struct;
namespace WeldaRex.mmi_excel2xml
{
    public class MMI_Builder
    {
        private ReadImageFile _rif = null;
        private MMI_Mapping _mm;
        private Cust_Image _ci;


        public void clear()
        {
            _rif = null;
            _mm = null;
            _ci = null;
        }
        public void initData(ReadImageFile rif, MMI_Mapping mm)
        {
            this._rif = rif;
            this._mm = mm;
            this._ci = null;
        }

        public MMI_Mapping MM
        {
            get
            {
                return _mm;
            }
        }
        public Cust_Image getCustImage()
        {
            if (_ci != null) return this._ci;

            if (_rif != null)
            {
                ReadImageFile.ImageInfo all = _rif.getImageInfo(FileSystemTable.ImageName.CUST_DEFAULT);
                _ci = new Cust_Image(_mm._listCustStruct, all.data);
                return _ci;
            }
            else
            {
                // With no reader, the image is built from the mapping's struct list alone.
                _ci = new Cust_Image(_mm._listCustStruct, false);
                return _ci;

            }
        }

    }

}
