namespace YokozunaProbe.Properties {
    /// <summary>
    ///   ローカライズされた文字列などを検索するための、厳密に型指定されたリソース クラス。
    /// </summary>
    // このクラスは StronglyTypedResourceBuilder クラスが ResGen
    // または Visual Studio のようなツールを使用して自動生成されました。
    // メンバーを追加または削除するには、.ResX ファイルを編集して、/str オプションと共に
    // ResGen を実行し直すか、または VS プロジェクトをビルドし直してください。
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   このクラスで使用されているキャッシュされた ResourceManager インスタンスを返します。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("YokozunaProbe.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   このリソース型を使用して、すべての Resource Lookup に関する現在のスレッドの CurrentUICulture
        ///   プロパティをオーバーライドします。
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   「Z001ZLI000H000J000 
        ///Z002ZW00MDDDKEDDYEDDP
        ///」 に類似している文字列を検索します。
        /// </summary>
        internal static string CALIBRATE_MESSAGE_EYEONE {
            get {
                return ResourceManager.GetString("CALIBRATE_MESSAGE_EYEONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Z001ZLI000H000J000 
        ///Z002ZW76A900A90ZD2
        ///」 に類似している文字列を検索します。
        /// </summary>
        internal static string CALIBRATE_MESSAGE_MINOLTA_USB {
            get {
                return ResourceManager.GetString("CALIBRATE_MESSAGE_MINOLTA_USB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   「Z001ZLI000H000J000 
        ///Z002ZW00Z030G210MYMCD
        ///」 に類似している文字列を検索します。
        /// </summary>
        internal static string CALIBRATERROR_MESSAGE_EYEONE {
            get {
                return ResourceManager.GetString("CALIBRATERROR_MESSAGE_EYEONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Check that the probe is running. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ELSE_MESSAGE_CHECK_IS_RUNNING {
            get {
                return ResourceManager.GetString("ELSE_MESSAGE_CHECK_IS_RUNNING", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Wait for the calibration. に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string ELSE_MESSAGE_WAIT_CALIBRATION {
            get {
                return ResourceManager.GetString("ELSE_MESSAGE_WAIT_CALIBRATION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CALIBRATE に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string GET_MESSAGE_CALIBRATE {
            get {
                return ResourceManager.GetString("GET_MESSAGE_CALIBRATE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CALIBRATERROR に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string GET_MESSAGE_CALIBRATERROR {
            get {
                return ResourceManager.GetString("GET_MESSAGE_CALIBRATERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   FAILED_PROBE_INITIAL に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string GET_MESSAGE_INITERROR {
            get {
                return ResourceManager.GetString("GET_MESSAGE_INITERROR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   PROBE_TYPE に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string GET_MESSAGE_PROBE_TYPE {
            get {
                return ResourceManager.GetString("GET_MESSAGE_PROBE_TYPE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   INITERROR に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string INITERROR_MESSAGE_EYEONE {
            get {
                return ResourceManager.GetString("INITERROR_MESSAGE_EYEONE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CA100 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string PROBE_TYPE_CA100 {
            get {
                return ResourceManager.GetString("PROBE_TYPE_CA100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CA210 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string PROBE_TYPE_CA210 {
            get {
                return ResourceManager.GetString("PROBE_TYPE_CA210", resourceCulture);
            }
        }
        
        /// <summary>
        ///   CA310 に類似しているローカライズされた文字列を検索します。
        /// </summary>
        internal static string PROBE_TYPE_CA310 {
            get {
                return ResourceManager.GetString("PROBE_TYPE_CA310", resourceCulture);
            }
        }
    }
}
