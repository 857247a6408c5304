/*
 * Declares a class whose constructor does nothing and which holds no state.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeConnectUI
{
    class BreadcrumbArrowReverse
    {
        public BreadcrumbArrowReverse()
        {


        }
    }
}
