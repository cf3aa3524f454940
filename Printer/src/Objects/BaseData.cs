/*
 * Empty base type for print data; CookBar derives from it, and it adds no state.
 */
namespace Printer.Objects
{
    public class BaseData
    {
        public BaseData()
        { 
        
        }
    }
}
