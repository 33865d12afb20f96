namespace HVisuPro.Resources {
    /// <summary>
    ///   Trida se silne typovanymi prostredky pro vyhledavani lokalizovanych retezcu atd.
    /// </summary>
    // Ta trida byla automaticky vygenerovana ze zdroje StronglyTypedResourceBuilder.
    // s pouzitim programu jako ResGen nebo Visual Studio.
    // Chcete-li pridat nebo odebrat clena, upravte byt .ResX soubor a spustte znovu ResGen
    // s aktivni moznosti /str nebo sestavte prekladaci projekt Visual Studia.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Vraci ukladaci tridu ResourceManager pouzivanou touto tridou.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("HVisuPro.Resources.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Prepisuje vlastnost CurrentUICulture aktualniho vlakna pro vsechna
        ///   vyhledavani prostredku pomoci teto silne typovane tridy prostredku.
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
        ///   Vyhleda lokalizovany retezec podobny About.
        /// </summary>
        internal static string AboutApplicationWindow_Title {
            get {
                return ResourceManager.GetString("AboutApplicationWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Application settings.
        /// </summary>
        internal static string ApplicationSettingsWindow_Title {
            get {
                return ResourceManager.GetString("ApplicationSettingsWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Environment diagnostics.
        /// </summary>
        internal static string CustomTextWindow_Title_Diagnostics {
            get {
                return ResourceManager.GetString("CustomTextWindow_Title_Diagnostics", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Licence.
        /// </summary>
        internal static string CustomTextWindow_Title_License {
            get {
                return ResourceManager.GetString("CustomTextWindow_Title_License", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Delete.
        /// </summary>
        internal static string Dashboard_Button_Delete {
            get {
                return ResourceManager.GetString("Dashboard_Button_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Edit.
        /// </summary>
        internal static string Dashboard_Button_Edit {
            get {
                return ResourceManager.GetString("Dashboard_Button_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Notification.
        /// </summary>
        internal static string Dashboard_Button_Notification {
            get {
                return ResourceManager.GetString("Dashboard_Button_Notification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Detecting status.
        /// </summary>
        internal static string Dashboard_Button_StatusDetection {
            get {
                return ResourceManager.GetString("Dashboard_Button_StatusDetection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Full communication.
        /// </summary>
        internal static string Dashboard_Button_StatusFull {
            get {
                return ResourceManager.GetString("Dashboard_Button_StatusFull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Limited communication.
        /// </summary>
        internal static string Dashboard_Button_StatusLimited {
            get {
                return ResourceManager.GetString("Dashboard_Button_StatusLimited", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny No communication.
        /// </summary>
        internal static string Dashboard_Button_StatusNo {
            get {
                return ResourceManager.GetString("Dashboard_Button_StatusNo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Visualisation.
        /// </summary>
        internal static string Dashboard_Button_Visualization {
            get {
                return ResourceManager.GetString("Dashboard_Button_Visualization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Warning.
        /// </summary>
        internal static string Dashboard_Button_Warning {
            get {
                return ResourceManager.GetString("Dashboard_Button_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Warnings and alarms.
        /// </summary>
        internal static string Dashboard_Label_Alarms {
            get {
                return ResourceManager.GetString("Dashboard_Label_Alarms", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Communication.
        /// </summary>
        internal static string Dashboard_Label_Communication {
            get {
                return ResourceManager.GetString("Dashboard_Label_Communication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Device.
        /// </summary>
        internal static string DeviceWindow_Title {
            get {
                return ResourceManager.GetString("DeviceWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Device log.
        /// </summary>
        internal static string LogViewWindow_Title {
            get {
                return ResourceManager.GetString("LogViewWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny Notifications.
        /// </summary>
        internal static string NotificationWindow_Title {
            get {
                return ResourceManager.GetString("NotificationWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny SMTP settings.
        /// </summary>
        internal static string SmtpSettingsWindow_Title {
            get {
                return ResourceManager.GetString("SmtpSettingsWindow_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Vyhleda lokalizovany retezec podobny System operators.
        /// </summary>
        internal static string SystemOperatorWindow_Title {
            get {
                return ResourceManager.GetString("SystemOperatorWindow_Title", resourceCulture);
            }
        }
    }
}
