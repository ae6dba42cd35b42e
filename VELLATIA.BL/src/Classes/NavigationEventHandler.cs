/*
 * Declares the callback type that receives a page name.
 */
namespace VELLATIA.BL.Classes
{
    public delegate void NavigationEventHandler(string pagename);
}
