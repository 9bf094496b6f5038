/*
 * Declares COM interop views of an automation server's analyser objects: ICa carries settings plus
 * the zero-calibration and measure calls, IProbe exposes luminance and chromaticity readings, and
 * IProbeInfo exposes a type number. Being [ComImport] with InternalCall members, none has a
 * managed body. The runtime forwards each call to the COM object through the DispId on the member.
 */
namespace CA200SRVRLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("A930F0DB-F79A-467A-8479-F8369B063B8D"), TypeLibType((short) 0x1200)]
    [ComImport]
    public interface ICa
    {
        /// <summary>
        /// Each DispId must match the server's dispatch ID, and the accessor attributes repeat the
        /// same number as the property.
        /// </summary>
        [DispId(6)]
        float SyncMode { [SpecialName, DispId(6), MethodImpl(MethodImplOptions.InternalCall)] get; [SpecialName, DispId(6), MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(3)]
        Memory Memory { [SpecialName, DispId(3), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(5)]
        Probe SingleProbe { [SpecialName, DispId(5), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Set-only: there is no getter, so the current remote mode cannot be read back through
        /// this interface.
        /// </summary>
        [DispId(41)]
        int RemoteMode { [SpecialName, DispId(41), MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(17), MethodImpl(MethodImplOptions.InternalCall)]
        void CalZero();
        [DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
        void SetAnalogRange([In] float Range1Val, [In] float Range2Val);
        [DispId(12)]
        string CAType { [SpecialName, DispId(12), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// newVal may be omitted, in which case callers pass 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(18)]
        void Measure([In, Optional, DefaultParameterValue(0)] int newVal);
        [DispId(9)]
        int AveragingMode { [SpecialName, DispId(9), MethodImpl(MethodImplOptions.InternalCall)] get; [SpecialName, DispId(9), MethodImpl(MethodImplOptions.InternalCall)] set; }

        [DispId(8)]
        int DisplayDigits { [SpecialName, DispId(8), MethodImpl(MethodImplOptions.InternalCall)] get; [SpecialName, DispId(8), MethodImpl(MethodImplOptions.InternalCall)] set; }
    }

    /// <summary>
    /// This has the same simple name as YokozunaProbe.IProbe, so code that imports both namespaces
    /// must say which one it means.
    /// </summary>
    [Guid("B2FDD51E-CBA7-45CE-AF0A-DD962E46B74F"), TypeLibType((short) 0x1200)]
    [ComImport]
    public interface IProbe
    {
        [DispId(10)]
        float Lv { [SpecialName, DispId(10), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(22)]
        float sy { [SpecialName, DispId(22), MethodImpl(MethodImplOptions.InternalCall)] get; }

        [DispId(23)]
        float sx { [SpecialName, DispId(23), MethodImpl(MethodImplOptions.InternalCall)] get; }
    }

    [TypeLibType((short) 0x1200), Guid("5C542273-19D5-4C56-A12A-A58B1BAAD65E")]
    [ComImport]
    public interface IProbeInfo
    {
        [DispId(2)]
        int TypeNO { [SpecialName, DispId(2), MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}
