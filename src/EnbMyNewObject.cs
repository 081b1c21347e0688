using System;

namespace e_NoteBook {
    /// <summary>
    /// Outline items on the clipboard under the format "ENoteBook", as the text of EnbArray.ArToString.
    /// </summary>
    [Serializable]
    public class EnbMyNewObject {
        public string MyObjectValue;
    }
}
