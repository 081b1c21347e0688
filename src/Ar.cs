/*
 * Ar is an EnbArrayFile with no members of its own.
 */
using System.Windows.Forms;
using System.Drawing.Printing;

namespace e_NoteBook {
    public class Ar : EnbArrayFile {
    }
}
