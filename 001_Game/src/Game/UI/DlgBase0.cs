/*
 * Declares 37 interchangeable dialog classes numbered 0 to 36, each a DlgBase bound to itself and
 * to the plain XUIPanel component, so each has its own singleton, registration and load state.
 * They differ only in the fallback name DlgBaseN.UI. The base constructor resolves that name
 * against the DataUI records by code name: a match swaps in the record's own file name, while no
 * match leaves the dialog unregistered with UIManager. Because V is XUIPanel itself, InstantiateUI
 * keeps only a component of exactly that type and replaces a derived one.
 */
namespace Game.UI
{
    using Game.UI.UICommon;

    /// <summary>
    /// Only the file name is overridden, so all behaviour comes from DlgBase.
    /// </summary>
    public class FallbackDialog0 : DlgBase<FallbackDialog0, XUIPanel>
    {
        /// <summary>
        /// While uiFileName is empty, as when the base constructor reads this, DlgBase0.UI is
        /// returned; once InitDataUi finds a record, its Name plus .UI is returned from then on.
        /// Example: a record named Mail makes this Mail.UI, so Load looks up Mail, uses Mail_Script
        /// and requests ui/Mail.UI.
        /// </summary>
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase0.UI"; } }
    }

    /// <summary>
    /// Same pattern with fallback DlgBase1.UI, searched as code name DlgBase1.
    /// </summary>
    public class FallbackDialog1 : DlgBase<FallbackDialog1, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase1.UI"; } }
    }

    /// <summary>
    /// The number stays whole when the extension is stripped: DlgBase10.UI becomes code name
    /// DlgBase10, not DlgBase1.
    /// </summary>
    public class FallbackDialog10 : DlgBase<FallbackDialog10, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase10.UI"; } }
    }

    public class FallbackDialog11 : DlgBase<FallbackDialog11, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase11.UI"; } }
    }

    public class FallbackDialog12 : DlgBase<FallbackDialog12, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase12.UI"; } }
    }

    public class FallbackDialog13 : DlgBase<FallbackDialog13, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase13.UI"; } }
    }

    public class FallbackDialog14 : DlgBase<FallbackDialog14, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase14.UI"; } }
    }

    public class FallbackDialog15 : DlgBase<FallbackDialog15, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase15.UI"; } }
    }

    public class FallbackDialog16 : DlgBase<FallbackDialog16, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase16.UI"; } }
    }

    public class FallbackDialog17 : DlgBase<FallbackDialog17, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase17.UI"; } }
    }

    public class FallbackDialog18 : DlgBase<FallbackDialog18, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase18.UI"; } }
    }

    public class FallbackDialog19 : DlgBase<FallbackDialog19, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase19.UI"; } }
    }

    /// <summary>
    /// DlgBase2.UI is looked up as DlgBase2; with no match the key still contains DlgBase, so this
    /// dialog is not registered.
    /// </summary>
    public class FallbackDialog2 : DlgBase<FallbackDialog2, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase2.UI"; } }
    }

    public class FallbackDialog20 : DlgBase<FallbackDialog20, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase20.UI"; } }
    }

    public class FallbackDialog21 : DlgBase<FallbackDialog21, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase21.UI"; } }
    }

    public class FallbackDialog22 : DlgBase<FallbackDialog22, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase22.UI"; } }
    }

    public class FallbackDialog23 : DlgBase<FallbackDialog23, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase23.UI"; } }
    }

    public class FallbackDialog24 : DlgBase<FallbackDialog24, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase24.UI"; } }
    }

    public class FallbackDialog25 : DlgBase<FallbackDialog25, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase25.UI"; } }
    }

    public class FallbackDialog26 : DlgBase<FallbackDialog26, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase26.UI"; } }
    }

    public class FallbackDialog27 : DlgBase<FallbackDialog27, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase27.UI"; } }
    }

    public class FallbackDialog28 : DlgBase<FallbackDialog28, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase28.UI"; } }
    }

    public class FallbackDialog29 : DlgBase<FallbackDialog29, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase29.UI"; } }
    }

    /// <summary>
    /// Touching FallbackDialog3.singleton or any other static member creates the instance, which
    /// runs the lookup and possible registration.
    /// </summary>
    public class FallbackDialog3 : DlgBase<FallbackDialog3, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase3.UI"; } }
    }

    public class FallbackDialog30 : DlgBase<FallbackDialog30, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase30.UI"; } }
    }

    /// <summary>
    /// BindReverse uses an as cast to XUIPanel, so unlike InstantiateUI it also accepts a derived
    /// panel type here.
    /// </summary>
    public class FallbackDialog31 : DlgBase<FallbackDialog31, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase31.UI"; } }
    }

    public class FallbackDialog32 : DlgBase<FallbackDialog32, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase32.UI"; } }
    }

    public class FallbackDialog33 : DlgBase<FallbackDialog33, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase33.UI"; } }
    }

    public class FallbackDialog34 : DlgBase<FallbackDialog34, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase34.UI"; } }
    }

    /// <summary>
    /// UseAsyncLoad is not overridden, so loading goes through UIManager's task queue under the ui/
    /// prefix.
    /// </summary>
    public class FallbackDialog35 : DlgBase<FallbackDialog35, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase35.UI"; } }
    }

    public class FallbackDialog36 : DlgBase<FallbackDialog36, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase36.UI"; } }
    }

    public class FallbackDialog4 : DlgBase<FallbackDialog4, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase4.UI"; } }
    }

    public class FallbackDialog5 : DlgBase<FallbackDialog5, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase5.UI"; } }
    }

    public class FallbackDialog6 : DlgBase<FallbackDialog6, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase6.UI"; } }
    }

    public class FallbackDialog7 : DlgBase<FallbackDialog7, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase7.UI"; } }
    }

    public class FallbackDialog8 : DlgBase<FallbackDialog8, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase8.UI"; } }
    }

    /// <summary>
    /// Resolves its fallback DlgBase9.UI the same way as the other classes.
    /// </summary>
    public class FallbackDialog9 : DlgBase<FallbackDialog9, XUIPanel>
    {
        public override string fileName { get { return (this.uiFileName.Length > 0) ? this.uiFileName : "DlgBase9.UI"; } }
    }
}
