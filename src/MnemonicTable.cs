/*
 * Picks a keyboard mnemonic for each menu item and inserts an ampersand before that letter in the
 * item's text. Each item is identified by a node built from its Tag and its chain of owner items,
 * so the same logical item keeps its letter across calls, and letters stay unique among items that
 * share a parent node. UpdateMnemonic reuses the cached letter or chooses a new one, then rebuilds
 * the text from baseText. The _mnemonics cache only grows, since this class never removes entries.
 */
#region using directives

using System;
using System.Windows.Forms;
using PELTELOR.ElreVia.Utilities;

#endregion

namespace PELTELOR.ElreVia.Frame
{
    internal class MnemonicTable
    {
        /// <summary>
        /// baseText should be the text without an ampersand, because the new Text is always built
        /// from it. Items whose node is null, such as separators, subcommands and plain items
        /// without a drop-down, are left unchanged.
        /// </summary>
        internal void UpdateMnemonic(ToolStripMenuItem m, string baseText)
        {
            if (m == null)
                return;
            if (String.IsNullOrEmpty(baseText))
                return;
            AbstractNode node = CreateNode(m);
            if (node == null)
                return;

            // do we need to search for a new mnemonics?
            char ch;
            if (!_mnemonics.TryGetValue(node, out ch))
            {
                // Siblings are found by equal ParentNode. All top-level items have a null parent,
                // and Equals(null, null) is true, so they count as one group.
                LHashSet<char> mnemonicsInSameCollection = new LHashSet<char>();
                foreach (var entry in _mnemonics)
                    if (Equals(entry.Key.ParentNode, node.ParentNode))
                        mnemonicsInSameCollection.Add(entry.Value);

                // try simple approach first: assume {mnemonic} is first letter of any word
                ch = '\0';
                string[] words = baseText.Split(' ');
                foreach (string word in words)
                {
                    if (word.Length <= 0)
                        continue;

                    char ch1 = Char.ToUpper(word[0]);
                    if (!IsLetterSuitableForMnemonic(ch1))
                        continue;

                    if (!mnemonicsInSameCollection.Contains(ch1))
                    {
                        ch = ch1;
                        break; // for each word
                    }
                }

                // then try harder: letters anywhere?
                foreach (string word in words)
                {
                    if (ch != '\0')
                        break; // for each word

                    for (int i = 1; i < word.Length; ++i)
                    {
                        char ch1 = Char.ToUpper(word[i]);
                        if (!IsLetterSuitableForMnemonic(ch1))
                            continue;

                        if (!mnemonicsInSameCollection.Contains(ch1))
                        {
                            ch = ch1;
                            break; // for each char
                        }
                    }
                }

                // store mnemonic for next time (even if it's '\0')
                _mnemonics[node] = ch;
            }

            // apply mnemonic if available
            if (ch == '\0')
                return;

            // Tries the upper-case letter first, then the lower-case one. Example: "Print preview"
            // with P taken gets R from the second pass. "R" does not occur, so the ampersand goes
            // before "r" at index 1, giving "P&rint preview".
            string upperLetter = new string(ch, 1);

            int idx = baseText.IndexOf(upperLetter, StringComparison.Ordinal);
            string newText = idx >= 0 ? baseText.Insert(idx, "&") : baseText;
            if (newText == baseText) // we didn't do any replacement...
            {
                string lowerLetter = upperLetter.ToLower();
                idx = baseText.IndexOf(lowerLetter, StringComparison.Ordinal);
                newText = idx >= 0 ? baseText.Insert(idx, "&") : baseText;
            }

            // Assigns Text only when it differs, so an unchanged item is not re-rendered.
            if (newText != m.Text)
                m.Text = newText;
        }

        /// <summary>
        /// Only ASCII A-Z and 0-9 qualify, so accented letters are never chosen.
        /// </summary>
        private static bool IsLetterSuitableForMnemonic(char uppercaseLetter)
        {
            if (uppercaseLetter >= 'A' && uppercaseLetter <= 'Z')
                return true;
            if (uppercaseLetter >= '0' && uppercaseLetter <= '9')
                return true;
            return false;
        }
        #region private AbstractNode et al

        /// <summary>
        /// Dictionary keys for _mnemonics. Equality compares the whole parent chain plus a popup's
        /// name or a command's Guid.
        /// </summary>
        private abstract class AbstractNode
        {
            protected AbstractNode(AbstractNode parentNode)
            {
                ParentNode = parentNode;
            }

            internal AbstractNode ParentNode { get; private set; }
        }

        private class PopupNode : AbstractNode
        {
            internal PopupNode(AbstractNode parentNode, string name)
                : base(parentNode)
            {
                Name = name;
            }

            internal string Name { get; private set; }

            public override bool Equals(object obj)
            {
                PopupNode a = obj as PopupNode;
                if (a == null)
                    return false;
                // Comparing parents recurses up the chain, so popups with the same name under
                // different parents are different keys.
                return Equals(ParentNode, a.ParentNode) && Name == a.Name;
            }

            public override int GetHashCode()
            {
                int result = Name.GetHashCode();
                if (ParentNode != null)
                    result ^= ParentNode.GetHashCode();
                return result;
            }
        }

        private class CommandNode : AbstractNode
        {
            internal CommandNode(AbstractNode parentNode, Guid commandGuid)
                : base(parentNode)
            {
                CommandGuid = commandGuid;
            }

            internal Guid CommandGuid { get; private set; }

            public override bool Equals(object obj)
            {
                CommandNode a = obj as CommandNode;
                if (a == null)
                    return false;
                return Equals(ParentNode, a.ParentNode) && CommandGuid.Equals(a.CommandGuid);
            }

            public override int GetHashCode()
            {
                int result = CommandGuid.GetHashCode();
                if (ParentNode != null)
                    result ^= ParentNode.GetHashCode();
                return result;
            }
        }

        #endregion

        /// <summary>
        /// Maps each node to its chosen letter; '\0' records that no free letter was found.
        /// </summary>
        private LDictionary<AbstractNode, char> _mnemonics = new LDictionary<AbstractNode, char>();

        #region private AbstractNode CreateNode(ToolStripMenuItem m)

        /// <summary>
        /// Checks the Tag in order: a CommandMenuItem Tag wins, and subcommand or separator Tags
        /// return null even if the item has a drop-down. Top-level items have no OwnerItem, so the
        /// recursion ends with a null parent.
        /// </summary>
        private AbstractNode CreateNode(ToolStripMenuItem m)
        {
            if (m == null)
                return null;

            CommandMenuItem cmi = m.Tag as CommandMenuItem;
            if (cmi != null)
                return new CommandNode(CreateNode((ToolStripMenuItem)m.OwnerItem), cmi.CommandGuid);

            if (m.Tag is MenuSubcommand)
                return null;

            if (m.Tag is SeparatorMenuItem)
                return null;

            // Popup names have their ampersands removed, so the node stays the same after a
            // mnemonic is inserted. A popup with no child items returns null and gets no mnemonic.
            if (m.HasDropDownItems)
                return new PopupNode(CreateNode((ToolStripMenuItem)m.OwnerItem), MenuStructure.Unampersandify(m.Text));

            return null;
        }


        #endregion
    }
}
