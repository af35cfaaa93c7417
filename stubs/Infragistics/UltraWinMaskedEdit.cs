// Stand-in for Infragistics.Win.UltraWinMaskedEdit: an UltraMaskedEdit on a MaskedTextBox,
// with the members that FinLib calls.
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinMaskedEdit
{
    public enum MaskMode { Raw, IncludeLiterals, IncludePromptChars, IncludeBoth }

    public enum EditAsType { UseSpecifiedMask, String }

    public class UltraMaskedEdit : MaskedTextBox
    {
        private MaskMode dataMode = MaskMode.Raw;

        public string InputMask
        {
            get { return Mask; }
            set { Mask = value ?? ""; }
        }

        public MaskMode DataMode
        {
            get { return dataMode; }
            set
            {
                dataMode = value;
                TextMaskFormat = value == MaskMode.IncludeBoth ? MaskFormat.IncludePromptAndLiterals
                    : value == MaskMode.IncludeLiterals ? MaskFormat.IncludeLiterals
                    : value == MaskMode.IncludePromptChars ? MaskFormat.IncludePrompt : MaskFormat.ExcludePromptAndLiterals;
            }
        }

        /// <summary>
        /// EditAs is only stored in this stub and changes no editing, unlike Infragistics, where it
        /// sets how masked input is interpreted.
        /// </summary>
        public EditAsType EditAs { get; set; }
    }
}
