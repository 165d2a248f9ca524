/*
 * Lists the three display states of a button: selected, unselected, pushed.
 */
namespace Ultima.Elements
{
    public enum ButtonStatus 
    { 
        Selected = 0, 
        UnSelected,
        Pushed,
    }
}
