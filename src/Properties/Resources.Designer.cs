namespace AthanSip.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("AthanSip.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static byte[] _01_Makkah {
            get {
                object obj = ResourceManager.GetObject("_01_Makkah", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _02_Madina {
            get {
                object obj = ResourceManager.GetObject("_02_Madina", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _03_Alaqsa {
            get {
                object obj = ResourceManager.GetObject("_03_Alaqsa", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _04_Entrance_of_Fajr___Arb {
            get {
                object obj = ResourceManager.GetObject("_04_Entrance_of_Fajr___Arb", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _05_Entrance_of_Fajr___Eng {
            get {
                object obj = ResourceManager.GetObject("_05_Entrance_of_Fajr___Eng", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _06_Entrance_of_Dhuhr__Arb {
            get {
                object obj = ResourceManager.GetObject("_06_Entrance_of_Dhuhr__Arb", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _07_Entrance_of_Dhuhr__Eng {
            get {
                object obj = ResourceManager.GetObject("_07_Entrance_of_Dhuhr__Eng", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _08_Entrance_of_Asr___Arb {
            get {
                object obj = ResourceManager.GetObject("_08_Entrance_of_Asr___Arb", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _09_Entrance_of_Asr___Eng {
            get {
                object obj = ResourceManager.GetObject("_09_Entrance_of_Asr___Eng", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _10_Entrance_of_Maghrib___Arb {
            get {
                object obj = ResourceManager.GetObject("_10_Entrance_of_Maghrib___Arb", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _11_Entrance_of_Maghrib___Eng {
            get {
                object obj = ResourceManager.GetObject("_11_Entrance_of_Maghrib___Eng", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _12_Entrance_of_Isha___Arb {
            get {
                object obj = ResourceManager.GetObject("_12_Entrance_of_Isha___Arb", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _13_Entrance_of_Isha___Eng {
            get {
                object obj = ResourceManager.GetObject("_13_Entrance_of_Isha___Eng", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _14_Cashiers_will_close___Arb {
            get {
                object obj = ResourceManager.GetObject("_14_Cashiers_will_close___Arb", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static byte[] _15_Cashiers_will_close___Eng {
            get {
                object obj = ResourceManager.GetObject("_15_Cashiers_will_close___Eng", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        internal static string Antigua_Barbuda {
            get {
                return ResourceManager.GetString("Antigua_Barbuda", resourceCulture);
            }
        }
        
        internal static System.Drawing.Icon appIconNew {
            get {
                object obj = ResourceManager.GetObject("appIconNew", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static string appNameBasic {
            get {
                return ResourceManager.GetString("appNameBasic", resourceCulture);
            }
        }
        
        internal static string appNamePro {
            get {
                return ResourceManager.GetString("appNamePro", resourceCulture);
            }
        }
        
        internal static string arGrMonth1 {
            get {
                return ResourceManager.GetString("arGrMonth1", resourceCulture);
            }
        }
        
        internal static string arGrMonth10 {
            get {
                return ResourceManager.GetString("arGrMonth10", resourceCulture);
            }
        }
        
        internal static string arGrMonth11 {
            get {
                return ResourceManager.GetString("arGrMonth11", resourceCulture);
            }
        }
        
        internal static string arGrMonth12 {
            get {
                return ResourceManager.GetString("arGrMonth12", resourceCulture);
            }
        }
        
        internal static string arGrMonth2 {
            get {
                return ResourceManager.GetString("arGrMonth2", resourceCulture);
            }
        }
        
        internal static string arGrMonth3 {
            get {
                return ResourceManager.GetString("arGrMonth3", resourceCulture);
            }
        }
        
        internal static string arGrMonth4 {
            get {
                return ResourceManager.GetString("arGrMonth4", resourceCulture);
            }
        }
        
        internal static string arGrMonth5 {
            get {
                return ResourceManager.GetString("arGrMonth5", resourceCulture);
            }
        }
        
        internal static string arGrMonth6 {
            get {
                return ResourceManager.GetString("arGrMonth6", resourceCulture);
            }
        }
        
        internal static string arGrMonth7 {
            get {
                return ResourceManager.GetString("arGrMonth7", resourceCulture);
            }
        }
        
        internal static string arGrMonth8 {
            get {
                return ResourceManager.GetString("arGrMonth8", resourceCulture);
            }
        }
        
        internal static string arGrMonth9 {
            get {
                return ResourceManager.GetString("arGrMonth9", resourceCulture);
            }
        }
        
        internal static string arHjMontn1 {
            get {
                return ResourceManager.GetString("arHjMontn1", resourceCulture);
            }
        }
        
        internal static string arHjMontn10 {
            get {
                return ResourceManager.GetString("arHjMontn10", resourceCulture);
            }
        }
        
        internal static string arHjMontn11 {
            get {
                return ResourceManager.GetString("arHjMontn11", resourceCulture);
            }
        }
        
        internal static string arHjMontn12 {
            get {
                return ResourceManager.GetString("arHjMontn12", resourceCulture);
            }
        }
        
        internal static string arHjMontn2 {
            get {
                return ResourceManager.GetString("arHjMontn2", resourceCulture);
            }
        }
        
        internal static string arHjMontn3 {
            get {
                return ResourceManager.GetString("arHjMontn3", resourceCulture);
            }
        }
        
        internal static string arHjMontn4 {
            get {
                return ResourceManager.GetString("arHjMontn4", resourceCulture);
            }
        }
        
        internal static string arHjMontn5 {
            get {
                return ResourceManager.GetString("arHjMontn5", resourceCulture);
            }
        }
        
        internal static string arHjMontn6 {
            get {
                return ResourceManager.GetString("arHjMontn6", resourceCulture);
            }
        }
        
        internal static string arHjMontn7 {
            get {
                return ResourceManager.GetString("arHjMontn7", resourceCulture);
            }
        }
        
        internal static string arHjMontn8 {
            get {
                return ResourceManager.GetString("arHjMontn8", resourceCulture);
            }
        }
        
        internal static string arHjMontn9 {
            get {
                return ResourceManager.GetString("arHjMontn9", resourceCulture);
            }
        }
        
        internal static string Ashmore_Cartier_Islands {
            get {
                return ResourceManager.GetString("Ashmore_Cartier_Islands", resourceCulture);
            }
        }
        
        internal static string basicLimitation {
            get {
                return ResourceManager.GetString("basicLimitation", resourceCulture);
            }
        }
        
        internal static string Bassas_De_India {
            get {
                return ResourceManager.GetString("Bassas_De_India", resourceCulture);
            }
        }
        
        internal static string Bosnia_Herzegovina {
            get {
                return ResourceManager.GetString("Bosnia_Herzegovina", resourceCulture);
            }
        }
        
        internal static string Bouvet_Island {
            get {
                return ResourceManager.GetString("Bouvet_Island", resourceCulture);
            }
        }
        
        internal static string British_Indian_Ocean_Territory {
            get {
                return ResourceManager.GetString("British_Indian_Ocean_Territory", resourceCulture);
            }
        }
        
        internal static string British_Virgin_Islands {
            get {
                return ResourceManager.GetString("British_Virgin_Islands", resourceCulture);
            }
        }
        
        internal static string Brunei_Darussalam {
            get {
                return ResourceManager.GetString("Brunei_Darussalam", resourceCulture);
            }
        }
        
        internal static string Burkina_Faso {
            get {
                return ResourceManager.GetString("Burkina_Faso", resourceCulture);
            }
        }
        
        internal static string Cape_Verde {
            get {
                return ResourceManager.GetString("Cape_Verde", resourceCulture);
            }
        }
        
        internal static string Cayman_Islands {
            get {
                return ResourceManager.GetString("Cayman_Islands", resourceCulture);
            }
        }
        
        internal static string Central_African_Republic {
            get {
                return ResourceManager.GetString("Central_African_Republic", resourceCulture);
            }
        }
        
        internal static string Christmas_Island {
            get {
                return ResourceManager.GetString("Christmas_Island", resourceCulture);
            }
        }
        
        internal static string Clipperton_Island {
            get {
                return ResourceManager.GetString("Clipperton_Island", resourceCulture);
            }
        }
        
        internal static string Cocos_Islands {
            get {
                return ResourceManager.GetString("Cocos_Islands", resourceCulture);
            }
        }
        
        internal static string Congo_Democratic_Republic {
            get {
                return ResourceManager.GetString("Congo_Democratic_Republic", resourceCulture);
            }
        }
        
        internal static string Congoritrea {
            get {
                return ResourceManager.GetString("Congoritrea", resourceCulture);
            }
        }
        
        internal static string Cook_Islands {
            get {
                return ResourceManager.GetString("Cook_Islands", resourceCulture);
            }
        }
        
        internal static string Coral_Sea_Islands {
            get {
                return ResourceManager.GetString("Coral_Sea_Islands", resourceCulture);
            }
        }
        
        internal static string Costa_Rica {
            get {
                return ResourceManager.GetString("Costa_Rica", resourceCulture);
            }
        }
        
        internal static string Cote_Dlvoire {
            get {
                return ResourceManager.GetString("Cote_Dlvoire", resourceCulture);
            }
        }
        
        internal static string Czech_Republic {
            get {
                return ResourceManager.GetString("Czech_Republic", resourceCulture);
            }
        }
        
        internal static string daylight {
            get {
                return ResourceManager.GetString("daylight", resourceCulture);
            }
        }
        
        internal static string Dominican_Republic {
            get {
                return ResourceManager.GetString("Dominican_Republic", resourceCulture);
            }
        }
        
        internal static string East_Timor {
            get {
                return ResourceManager.GetString("East_Timor", resourceCulture);
            }
        }
        
        internal static string El_salvador {
            get {
                return ResourceManager.GetString("El_salvador", resourceCulture);
            }
        }
        
        internal static string enGrMonth1 {
            get {
                return ResourceManager.GetString("enGrMonth1", resourceCulture);
            }
        }
        
        internal static string enGrMonth10 {
            get {
                return ResourceManager.GetString("enGrMonth10", resourceCulture);
            }
        }
        
        internal static string enGrMonth11 {
            get {
                return ResourceManager.GetString("enGrMonth11", resourceCulture);
            }
        }
        
        internal static string enGrMonth12 {
            get {
                return ResourceManager.GetString("enGrMonth12", resourceCulture);
            }
        }
        
        internal static string enGrMonth2 {
            get {
                return ResourceManager.GetString("enGrMonth2", resourceCulture);
            }
        }
        
        internal static string enGrMonth3 {
            get {
                return ResourceManager.GetString("enGrMonth3", resourceCulture);
            }
        }
        
        internal static string enGrMonth4 {
            get {
                return ResourceManager.GetString("enGrMonth4", resourceCulture);
            }
        }
        
        internal static string enGrMonth5 {
            get {
                return ResourceManager.GetString("enGrMonth5", resourceCulture);
            }
        }
        
        internal static string enGrMonth6 {
            get {
                return ResourceManager.GetString("enGrMonth6", resourceCulture);
            }
        }
        
        internal static string enGrMonth7 {
            get {
                return ResourceManager.GetString("enGrMonth7", resourceCulture);
            }
        }
        
        internal static string enGrMonth8 {
            get {
                return ResourceManager.GetString("enGrMonth8", resourceCulture);
            }
        }
        
        internal static string enGrMonth9 {
            get {
                return ResourceManager.GetString("enGrMonth9", resourceCulture);
            }
        }
        
        internal static string enHjMonth1 {
            get {
                return ResourceManager.GetString("enHjMonth1", resourceCulture);
            }
        }
        
        internal static string enHjMonth10 {
            get {
                return ResourceManager.GetString("enHjMonth10", resourceCulture);
            }
        }
        
        internal static string enHjMonth11 {
            get {
                return ResourceManager.GetString("enHjMonth11", resourceCulture);
            }
        }
        
        internal static string enHjMonth12 {
            get {
                return ResourceManager.GetString("enHjMonth12", resourceCulture);
            }
        }
        
        internal static string enHjMonth2 {
            get {
                return ResourceManager.GetString("enHjMonth2", resourceCulture);
            }
        }
        
        internal static string enHjMonth3 {
            get {
                return ResourceManager.GetString("enHjMonth3", resourceCulture);
            }
        }
        
        internal static string enHjMonth4 {
            get {
                return ResourceManager.GetString("enHjMonth4", resourceCulture);
            }
        }
        
        internal static string enHjMonth5 {
            get {
                return ResourceManager.GetString("enHjMonth5", resourceCulture);
            }
        }
        
        internal static string enHjMonth6 {
            get {
                return ResourceManager.GetString("enHjMonth6", resourceCulture);
            }
        }
        
        internal static string enHjMonth7 {
            get {
                return ResourceManager.GetString("enHjMonth7", resourceCulture);
            }
        }
        
        internal static string enHjMonth8 {
            get {
                return ResourceManager.GetString("enHjMonth8", resourceCulture);
            }
        }
        
        internal static string enHjMonth9 {
            get {
                return ResourceManager.GetString("enHjMonth9", resourceCulture);
            }
        }
        
        internal static string Equatoria_Guinea {
            get {
                return ResourceManager.GetString("Equatoria_Guinea", resourceCulture);
            }
        }
        
        internal static string Europa_Island {
            get {
                return ResourceManager.GetString("Europa_Island", resourceCulture);
            }
        }
        
        internal static string Falkland_Islands_Malvinas {
            get {
                return ResourceManager.GetString("Falkland_Islands_Malvinas", resourceCulture);
            }
        }
        
        internal static string Faroe_Islands {
            get {
                return ResourceManager.GetString("Faroe_Islands", resourceCulture);
            }
        }
        
        internal static string French_Guiana {
            get {
                return ResourceManager.GetString("French_Guiana", resourceCulture);
            }
        }
        
        internal static string French_Polynesia {
            get {
                return ResourceManager.GetString("French_Polynesia", resourceCulture);
            }
        }
        
        internal static string French_Southern_Antarctic_Lands {
            get {
                return ResourceManager.GetString("French_Southern_Antarctic_Lands", resourceCulture);
            }
        }
        
        internal static string Glorioso_Islands {
            get {
                return ResourceManager.GetString("Glorioso_Islands", resourceCulture);
            }
        }
        
        internal static string Guinea_Bissau {
            get {
                return ResourceManager.GetString("Guinea_Bissau", resourceCulture);
            }
        }
        
        internal static string Heard_Island_Mcdonald_Islands {
            get {
                return ResourceManager.GetString("Heard_Island_Mcdonald_Islands", resourceCulture);
            }
        }
        
        internal static string Hong_Kong {
            get {
                return ResourceManager.GetString("Hong_Kong", resourceCulture);
            }
        }
        
        internal static string Isle_of_Man {
            get {
                return ResourceManager.GetString("Isle_of_Man", resourceCulture);
            }
        }
        
        internal static string Juan_De_Nova_Island {
            get {
                return ResourceManager.GetString("Juan_De_Nova_Island", resourceCulture);
            }
        }
        
        internal static string Lao_Peoples_Democratic_Republic {
            get {
                return ResourceManager.GetString("Lao_Peoples_Democratic_Republic", resourceCulture);
            }
        }
        
        internal static string Marshall_Islands {
            get {
                return ResourceManager.GetString("Marshall_Islands", resourceCulture);
            }
        }
        
        internal static string midnigthStrAr {
            get {
                return ResourceManager.GetString("midnigthStrAr", resourceCulture);
            }
        }
        
        internal static string midnigthStrDef {
            get {
                return ResourceManager.GetString("midnigthStrDef", resourceCulture);
            }
        }
        
        internal static string Netherlands_Antilles {
            get {
                return ResourceManager.GetString("Netherlands_Antilles", resourceCulture);
            }
        }
        
        internal static string New_Caledonia {
            get {
                return ResourceManager.GetString("New_Caledonia", resourceCulture);
            }
        }
        
        internal static string New_Zealand {
            get {
                return ResourceManager.GetString("New_Zealand", resourceCulture);
            }
        }
        
        internal static string nextStrAr {
            get {
                return ResourceManager.GetString("nextStrAr", resourceCulture);
            }
        }
        
        internal static string nextStrDef {
            get {
                return ResourceManager.GetString("nextStrDef", resourceCulture);
            }
        }
        
        internal static string No_Mans_Land {
            get {
                return ResourceManager.GetString("No_Mans_Land", resourceCulture);
            }
        }
        
        internal static string noonStrAr {
            get {
                return ResourceManager.GetString("noonStrAr", resourceCulture);
            }
        }
        
        internal static string noonStrDef {
            get {
                return ResourceManager.GetString("noonStrDef", resourceCulture);
            }
        }
        
        internal static string Norfolk_Island {
            get {
                return ResourceManager.GetString("Norfolk_Island", resourceCulture);
            }
        }
        
        internal static string North_Korea {
            get {
                return ResourceManager.GetString("North_Korea", resourceCulture);
            }
        }
        
        internal static string Papua_New_Guinea {
            get {
                return ResourceManager.GetString("Papua_New_Guinea", resourceCulture);
            }
        }
        
        internal static string Paracel_Islands {
            get {
                return ResourceManager.GetString("Paracel_Islands", resourceCulture);
            }
        }
        
        internal static string Pitcairn_Islands {
            get {
                return ResourceManager.GetString("Pitcairn_Islands", resourceCulture);
            }
        }
        
        internal static string Puerto_Rico {
            get {
                return ResourceManager.GetString("Puerto_Rico", resourceCulture);
            }
        }
        
        internal static string Saint_Helena {
            get {
                return ResourceManager.GetString("Saint_Helena", resourceCulture);
            }
        }
        
        internal static string Saint_Kitts_Nevis {
            get {
                return ResourceManager.GetString("Saint_Kitts_Nevis", resourceCulture);
            }
        }
        
        internal static string Saint_Lucia {
            get {
                return ResourceManager.GetString("Saint_Lucia", resourceCulture);
            }
        }
        
        internal static string Saint_Pierre_Miquelon {
            get {
                return ResourceManager.GetString("Saint_Pierre_Miquelon", resourceCulture);
            }
        }
        
        internal static string Saint_Vincent_Grenadines {
            get {
                return ResourceManager.GetString("Saint_Vincent_Grenadines", resourceCulture);
            }
        }
        
        internal static string San_Marino {
            get {
                return ResourceManager.GetString("San_Marino", resourceCulture);
            }
        }
        
        internal static string Sao_Tome_and_Principe {
            get {
                return ResourceManager.GetString("Sao_Tome_and_Principe", resourceCulture);
            }
        }
        
        internal static string Saudi_Arabia {
            get {
                return ResourceManager.GetString("Saudi_Arabia", resourceCulture);
            }
        }
        
        internal static string Sierra_Leone {
            get {
                return ResourceManager.GetString("Sierra_Leone", resourceCulture);
            }
        }
        
        internal static string Solomon_Islands {
            get {
                return ResourceManager.GetString("Solomon_Islands", resourceCulture);
            }
        }
        
        internal static string South_Africa {
            get {
                return ResourceManager.GetString("South_Africa", resourceCulture);
            }
        }
        
        internal static string South_Georgia_the_South_Sandwitch_Islands {
            get {
                return ResourceManager.GetString("South_Georgia_the_South_Sandwitch_Islands", resourceCulture);
            }
        }
        
        internal static string South_Korea {
            get {
                return ResourceManager.GetString("South_Korea", resourceCulture);
            }
        }
        
        internal static string Spratly_Islands {
            get {
                return ResourceManager.GetString("Spratly_Islands", resourceCulture);
            }
        }
        
        internal static string Sri_Lanka {
            get {
                return ResourceManager.GetString("Sri_Lanka", resourceCulture);
            }
        }
        
        internal static string Svalbard_and_Jan_Mayen {
            get {
                return ResourceManager.GetString("Svalbard_and_Jan_Mayen", resourceCulture);
            }
        }
        
        internal static string trialExpired {
            get {
                return ResourceManager.GetString("trialExpired", resourceCulture);
            }
        }
        
        internal static string Trinidad_Tobago {
            get {
                return ResourceManager.GetString("Trinidad_Tobago", resourceCulture);
            }
        }
        
        internal static string Tromelin_Island {
            get {
                return ResourceManager.GetString("Tromelin_Island", resourceCulture);
            }
        }
        
        internal static string Turks_Caicos_Islands {
            get {
                return ResourceManager.GetString("Turks_Caicos_Islands", resourceCulture);
            }
        }
        
        internal static string Under_Sea_Features {
            get {
                return ResourceManager.GetString("Under_Sea_Features", resourceCulture);
            }
        }
        
        internal static string United_Arab_Emirates {
            get {
                return ResourceManager.GetString("United_Arab_Emirates", resourceCulture);
            }
        }
        
        internal static string United_Kingdom {
            get {
                return ResourceManager.GetString("United_Kingdom", resourceCulture);
            }
        }
        
        internal static string US_Virgin_Islands {
            get {
                return ResourceManager.GetString("US_Virgin_Islands", resourceCulture);
            }
        }
        
        internal static string Vatican_City {
            get {
                return ResourceManager.GetString("Vatican_City", resourceCulture);
            }
        }
        
        internal static string Vietnam {
            get {
                return ResourceManager.GetString("Vietnam", resourceCulture);
            }
        }
        
        internal static string Wallis_Futuna {
            get {
                return ResourceManager.GetString("Wallis_Futuna", resourceCulture);
            }
        }
        
        internal static string West_Bank {
            get {
                return ResourceManager.GetString("West_Bank", resourceCulture);
            }
        }
    }
}
