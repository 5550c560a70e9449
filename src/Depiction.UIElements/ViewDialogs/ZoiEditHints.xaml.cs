/*
 * The hints shown on the map while the user reshapes a zone of influence.
 */
using Depiction.UIElements.Extensions;

namespace Depiction.UIElements.ViewDialogs
{
    public partial class ZoiEditHints : DepictionPanel
    {
        public ZoiEditHints()
        {
            InitializeComponent();
        }
    }
}
