/*
 * Picker subclass adding no members; it can be targeted separately.
 */
using Xamarin.Forms;

namespace PrisaTec.Portable
{
    public class CusomtPicker : Picker
    {
    }
}
