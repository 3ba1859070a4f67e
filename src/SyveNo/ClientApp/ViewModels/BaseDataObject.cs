/*
 * Adds no members to MvvmHelpers' ObservableObject, whose change notification it inherits.
 */
using MvvmHelpers;

namespace SyveNo.ClientApp.ViewModels
{
    public class BaseDataObject : ObservableObject
    {
    }
}
