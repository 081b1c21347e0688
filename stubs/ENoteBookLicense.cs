// Stand-in for the maker's licence-key routine, which is not to be had. It knows no key and always
// refuses: ENoteBookUserKey returns null, which no text box text equals, so no user ID and key
// ever lift the trial.
namespace e_NoteBook {
    public static class ENoteBookLicense {
        public static string ENoteBookUserKey(string userId) {
            return null;
        }
    }
}
