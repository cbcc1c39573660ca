/*
 * Declares the numbered fallback dialogs 37 to 164. Each is a DlgBase specialised on its own type
 * with an XUIPanel, and they differ only in their fileName override. Each getter returns
 * uiFileName when it holds at least one character, and otherwise the class's own name followed by
 * ".UI". For example, DlgBase90 with an empty uiFileName resolves to "DlgBase90.UI". The getter
 * reads uiFileName.Length, so uiFileName is expected to be non-null whenever fileName is read.
 */
namespace Game.UI
{
    using Game.UI.UICommon;

    /// <summary>
    /// Fallback dialogs 37 to 164, the same pattern as FallbackDialog0..36 and DlgBase165..249:
    /// each takes its screen file name from the UI data record whose code name is "DlgBase&lt;N&gt;",
    /// and without such a record it is not registered with UIManager.
    /// </summary>
    public class DlgBase37 : DlgBase<DlgBase37, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase37.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase37.UI"; } }
    }

    public class DlgBase38 : DlgBase<DlgBase38, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase38.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase38.UI"; } }
    }

    public class DlgBase39 : DlgBase<DlgBase39, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase39.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase39.UI"; } }
    }

    public class DlgBase40 : DlgBase<DlgBase40, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase40.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase40.UI"; } }
    }

    public class DlgBase41 : DlgBase<DlgBase41, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase41.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase41.UI"; } }
    }

    public class DlgBase42 : DlgBase<DlgBase42, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase42.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase42.UI"; } }
    }

    public class DlgBase43 : DlgBase<DlgBase43, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase43.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase43.UI"; } }
    }

    public class DlgBase44 : DlgBase<DlgBase44, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase44.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase44.UI"; } }
    }

    public class DlgBase45 : DlgBase<DlgBase45, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase45.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase45.UI"; } }
    }

    public class DlgBase46 : DlgBase<DlgBase46, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase46.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase46.UI"; } }
    }

    public class DlgBase47 : DlgBase<DlgBase47, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase47.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase47.UI"; } }
    }

    public class DlgBase48 : DlgBase<DlgBase48, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase48.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase48.UI"; } }
    }

    public class DlgBase49 : DlgBase<DlgBase49, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase49.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase49.UI"; } }
    }

    public class DlgBase50 : DlgBase<DlgBase50, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase50.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase50.UI"; } }
    }

    public class DlgBase51 : DlgBase<DlgBase51, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase51.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase51.UI"; } }
    }

    public class DlgBase52 : DlgBase<DlgBase52, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase52.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase52.UI"; } }
    }

    public class DlgBase53 : DlgBase<DlgBase53, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase53.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase53.UI"; } }
    }

    public class DlgBase54 : DlgBase<DlgBase54, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase54.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase54.UI"; } }
    }

    public class DlgBase55 : DlgBase<DlgBase55, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase55.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase55.UI"; } }
    }

    public class DlgBase56 : DlgBase<DlgBase56, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase56.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase56.UI"; } }
    }

    public class DlgBase57 : DlgBase<DlgBase57, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase57.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase57.UI"; } }
    }

    public class DlgBase58 : DlgBase<DlgBase58, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase58.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase58.UI"; } }
    }

    public class DlgBase59 : DlgBase<DlgBase59, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase59.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase59.UI"; } }
    }

    public class DlgBase60 : DlgBase<DlgBase60, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase60.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase60.UI"; } }
    }

    public class DlgBase61 : DlgBase<DlgBase61, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase61.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase61.UI"; } }
    }

    public class DlgBase62 : DlgBase<DlgBase62, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase62.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase62.UI"; } }
    }

    public class DlgBase63 : DlgBase<DlgBase63, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase63.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase63.UI"; } }
    }

    public class DlgBase64 : DlgBase<DlgBase64, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase64.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase64.UI"; } }
    }

    public class DlgBase65 : DlgBase<DlgBase65, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase65.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase65.UI"; } }
    }

    public class DlgBase66 : DlgBase<DlgBase66, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase66.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase66.UI"; } }
    }

    public class DlgBase67 : DlgBase<DlgBase67, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase67.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase67.UI"; } }
    }

    public class DlgBase68 : DlgBase<DlgBase68, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase68.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase68.UI"; } }
    }

    public class DlgBase69 : DlgBase<DlgBase69, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase69.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase69.UI"; } }
    }

    public class DlgBase70 : DlgBase<DlgBase70, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase70.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase70.UI"; } }
    }

    public class DlgBase71 : DlgBase<DlgBase71, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase71.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase71.UI"; } }
    }

    public class DlgBase72 : DlgBase<DlgBase72, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase72.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase72.UI"; } }
    }

    public class DlgBase73 : DlgBase<DlgBase73, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase73.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase73.UI"; } }
    }

    public class DlgBase74 : DlgBase<DlgBase74, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase74.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase74.UI"; } }
    }

    public class DlgBase75 : DlgBase<DlgBase75, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase75.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase75.UI"; } }
    }

    public class DlgBase76 : DlgBase<DlgBase76, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase76.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase76.UI"; } }
    }

    public class DlgBase77 : DlgBase<DlgBase77, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase77.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase77.UI"; } }
    }

    public class DlgBase78 : DlgBase<DlgBase78, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase78.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase78.UI"; } }
    }

    public class DlgBase79 : DlgBase<DlgBase79, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase79.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase79.UI"; } }
    }

    public class DlgBase80 : DlgBase<DlgBase80, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase80.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase80.UI"; } }
    }

    public class DlgBase81 : DlgBase<DlgBase81, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase81.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase81.UI"; } }
    }

    public class DlgBase82 : DlgBase<DlgBase82, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase82.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase82.UI"; } }
    }

    public class DlgBase83 : DlgBase<DlgBase83, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase83.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase83.UI"; } }
    }

    public class DlgBase84 : DlgBase<DlgBase84, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase84.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase84.UI"; } }
    }

    public class DlgBase85 : DlgBase<DlgBase85, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase85.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase85.UI"; } }
    }

    public class DlgBase86 : DlgBase<DlgBase86, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase86.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase86.UI"; } }
    }

    public class DlgBase87 : DlgBase<DlgBase87, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase87.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase87.UI"; } }
    }

    public class DlgBase88 : DlgBase<DlgBase88, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase88.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase88.UI"; } }
    }

    public class DlgBase89 : DlgBase<DlgBase89, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase89.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase89.UI"; } }
    }

    public class DlgBase90 : DlgBase<DlgBase90, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase90.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase90.UI"; } }
    }

    public class DlgBase91 : DlgBase<DlgBase91, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase91.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase91.UI"; } }
    }

    public class DlgBase92 : DlgBase<DlgBase92, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase92.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase92.UI"; } }
    }

    public class DlgBase93 : DlgBase<DlgBase93, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase93.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase93.UI"; } }
    }

    public class DlgBase94 : DlgBase<DlgBase94, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase94.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase94.UI"; } }
    }

    public class DlgBase95 : DlgBase<DlgBase95, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase95.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase95.UI"; } }
    }

    public class DlgBase96 : DlgBase<DlgBase96, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase96.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase96.UI"; } }
    }

    public class DlgBase97 : DlgBase<DlgBase97, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase97.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase97.UI"; } }
    }

    public class DlgBase98 : DlgBase<DlgBase98, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase98.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase98.UI"; } }
    }

    public class DlgBase99 : DlgBase<DlgBase99, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase99.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase99.UI"; } }
    }

    public class DlgBase100 : DlgBase<DlgBase100, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase100.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase100.UI"; } }
    }

    public class DlgBase101 : DlgBase<DlgBase101, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase101.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase101.UI"; } }
    }

    public class DlgBase102 : DlgBase<DlgBase102, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase102.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase102.UI"; } }
    }

    public class DlgBase103 : DlgBase<DlgBase103, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase103.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase103.UI"; } }
    }

    public class DlgBase104 : DlgBase<DlgBase104, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase104.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase104.UI"; } }
    }

    public class DlgBase105 : DlgBase<DlgBase105, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase105.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase105.UI"; } }
    }

    public class DlgBase106 : DlgBase<DlgBase106, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase106.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase106.UI"; } }
    }

    public class DlgBase107 : DlgBase<DlgBase107, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase107.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase107.UI"; } }
    }

    public class DlgBase108 : DlgBase<DlgBase108, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase108.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase108.UI"; } }
    }

    public class DlgBase109 : DlgBase<DlgBase109, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase109.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase109.UI"; } }
    }

    public class DlgBase110 : DlgBase<DlgBase110, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase110.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase110.UI"; } }
    }

    public class DlgBase111 : DlgBase<DlgBase111, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase111.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase111.UI"; } }
    }

    public class DlgBase112 : DlgBase<DlgBase112, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase112.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase112.UI"; } }
    }

    public class DlgBase113 : DlgBase<DlgBase113, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase113.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase113.UI"; } }
    }

    public class DlgBase114 : DlgBase<DlgBase114, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase114.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase114.UI"; } }
    }

    public class DlgBase115 : DlgBase<DlgBase115, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase115.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase115.UI"; } }
    }

    public class DlgBase116 : DlgBase<DlgBase116, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase116.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase116.UI"; } }
    }

    public class DlgBase117 : DlgBase<DlgBase117, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase117.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase117.UI"; } }
    }

    public class DlgBase118 : DlgBase<DlgBase118, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase118.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase118.UI"; } }
    }

    public class DlgBase119 : DlgBase<DlgBase119, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase119.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase119.UI"; } }
    }

    public class DlgBase120 : DlgBase<DlgBase120, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase120.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase120.UI"; } }
    }

    public class DlgBase121 : DlgBase<DlgBase121, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase121.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase121.UI"; } }
    }

    public class DlgBase122 : DlgBase<DlgBase122, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase122.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase122.UI"; } }
    }

    public class DlgBase123 : DlgBase<DlgBase123, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase123.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase123.UI"; } }
    }

    public class DlgBase124 : DlgBase<DlgBase124, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase124.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase124.UI"; } }
    }

    public class DlgBase125 : DlgBase<DlgBase125, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase125.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase125.UI"; } }
    }

    public class DlgBase126 : DlgBase<DlgBase126, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase126.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase126.UI"; } }
    }

    public class DlgBase127 : DlgBase<DlgBase127, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase127.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase127.UI"; } }
    }

    public class DlgBase128 : DlgBase<DlgBase128, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase128.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase128.UI"; } }
    }

    public class DlgBase129 : DlgBase<DlgBase129, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase129.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase129.UI"; } }
    }

    public class DlgBase130 : DlgBase<DlgBase130, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase130.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase130.UI"; } }
    }

    public class DlgBase131 : DlgBase<DlgBase131, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase131.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase131.UI"; } }
    }

    public class DlgBase132 : DlgBase<DlgBase132, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase132.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase132.UI"; } }
    }

    public class DlgBase133 : DlgBase<DlgBase133, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase133.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase133.UI"; } }
    }

    public class DlgBase134 : DlgBase<DlgBase134, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase134.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase134.UI"; } }
    }

    public class DlgBase135 : DlgBase<DlgBase135, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase135.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase135.UI"; } }
    }

    public class DlgBase136 : DlgBase<DlgBase136, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase136.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase136.UI"; } }
    }

    public class DlgBase137 : DlgBase<DlgBase137, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase137.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase137.UI"; } }
    }

    public class DlgBase138 : DlgBase<DlgBase138, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase138.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase138.UI"; } }
    }

    public class DlgBase139 : DlgBase<DlgBase139, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase139.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase139.UI"; } }
    }

    public class DlgBase140 : DlgBase<DlgBase140, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase140.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase140.UI"; } }
    }

    public class DlgBase141 : DlgBase<DlgBase141, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase141.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase141.UI"; } }
    }

    public class DlgBase142 : DlgBase<DlgBase142, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase142.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase142.UI"; } }
    }

    public class DlgBase143 : DlgBase<DlgBase143, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase143.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase143.UI"; } }
    }

    public class DlgBase144 : DlgBase<DlgBase144, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase144.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase144.UI"; } }
    }

    public class DlgBase145 : DlgBase<DlgBase145, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase145.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase145.UI"; } }
    }

    public class DlgBase146 : DlgBase<DlgBase146, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase146.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase146.UI"; } }
    }

    public class DlgBase147 : DlgBase<DlgBase147, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase147.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase147.UI"; } }
    }

    public class DlgBase148 : DlgBase<DlgBase148, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase148.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase148.UI"; } }
    }

    public class DlgBase149 : DlgBase<DlgBase149, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase149.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase149.UI"; } }
    }

    public class DlgBase150 : DlgBase<DlgBase150, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase150.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase150.UI"; } }
    }

    public class DlgBase151 : DlgBase<DlgBase151, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase151.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase151.UI"; } }
    }

    public class DlgBase152 : DlgBase<DlgBase152, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase152.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase152.UI"; } }
    }

    public class DlgBase153 : DlgBase<DlgBase153, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase153.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase153.UI"; } }
    }

    public class DlgBase154 : DlgBase<DlgBase154, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase154.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase154.UI"; } }
    }

    public class DlgBase155 : DlgBase<DlgBase155, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase155.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase155.UI"; } }
    }

    public class DlgBase156 : DlgBase<DlgBase156, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase156.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase156.UI"; } }
    }

    public class DlgBase157 : DlgBase<DlgBase157, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase157.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase157.UI"; } }
    }

    public class DlgBase158 : DlgBase<DlgBase158, XUIPanel>
    {
        /// <summary>
        /// Length 0 selects the built-in name "DlgBase158.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase158.UI"; } }
    }

    public class DlgBase159 : DlgBase<DlgBase159, XUIPanel>
    {
        /// <summary>
        /// Even a one-character uiFileName counts as set and replaces "DlgBase159.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase159.UI"; } }
    }

    public class DlgBase160 : DlgBase<DlgBase160, XUIPanel>
    {
        /// <summary>
        /// Falls back to "DlgBase160.UI" only when uiFileName has no characters.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase160.UI"; } }
    }

    public class DlgBase161 : DlgBase<DlgBase161, XUIPanel>
    {
        /// <summary>
        /// A whitespace-only uiFileName still has length, so it is returned instead of
        /// "DlgBase161.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase161.UI"; } }
    }

    public class DlgBase162 : DlgBase<DlgBase162, XUIPanel>
    {
        /// <summary>
        /// The default is this class's name plus ".UI", giving "DlgBase162.UI".
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase162.UI"; } }
    }

    public class DlgBase163 : DlgBase<DlgBase163, XUIPanel>
    {
        /// <summary>
        /// Empty uiFileName yields "DlgBase163.UI"; any other value is returned unchanged.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase163.UI"; } }
    }

    public class DlgBase164 : DlgBase<DlgBase164, XUIPanel>
    {
        /// <summary>
        /// Any non-empty uiFileName wins over the default "DlgBase164.UI"; this is the last of the
        /// numbered fallbacks here.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase164.UI"; } }
    }
}
