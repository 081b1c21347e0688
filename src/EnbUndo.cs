using System.Collections.Generic;

namespace e_NoteBook {
    /// <summary>
    /// Copies of the outline for undo and redo. Insert is called with the outline as it is before
    /// a change; a new change forgets what could be redone.
    /// </summary>
    public class EnbUndo {
        private Stack<EnbArray> m_undoStack = new Stack<EnbArray>();
        private Stack<EnbArray> m_redoStack = new Stack<EnbArray>();

        public void Initialize() {
            m_undoStack.Clear();
            m_redoStack.Clear();
        }

        public void Insert(EnbArray ar) {
            m_undoStack.Push(CopyOf(ar));
            m_redoStack.Clear();
        }

        public void Undo(EnbArray ar) {
            Move(m_undoStack, m_redoStack, ar);
        }

        public void Redo(EnbArray ar) {
            Move(m_redoStack, m_undoStack, ar);
        }

        public bool UndoAble() {
            return m_undoStack.Count > 0;
        }

        public bool RedoAble() {
            return m_redoStack.Count > 0;
        }

        /// <summary>
        /// The current outline is put aside on the other stack and the last copy is brought back
        /// into ar. Nothing changes when no copy is kept.
        /// </summary>
        private void Move(Stack<EnbArray> from, Stack<EnbArray> to, EnbArray ar) {
            if (from.Count == 0)
                return;
            to.Push(CopyOf(ar));
            ar.Copy(from.Pop());
        }

        private EnbArray CopyOf(EnbArray ar) {
            EnbArray copy = new EnbArray();
            copy.Copy(ar);
            return copy;
        }
    } // class EnbUndo
} // namespace
