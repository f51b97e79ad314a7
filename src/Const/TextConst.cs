/*
 * Picks the texts for the purchase and age-check screens from the device's system language and
 * stores them in six static string fields. InitLanguage tests Application.systemLanguage against a
 * list of languages and calls the matching Init method. Each Init method assigns all six fields,
 * so a later call replaces every text, and until one runs every field is null. A language without
 * its own branch gets the English texts.
 */
using UnityEngine;

namespace Game.Const
{
    /// <summary>
    /// Has no instance state: every member is static, so the empty constructor creates an object
    /// that holds nothing.
    /// </summary>
    public class TextConst
    {
        /// <summary>
        /// Public and writable, so any code can overwrite a text after InitLanguage has set it.
        /// RESTORE labels restoring earlier purchases and BUY labels the purchase button.
        /// </summary>
        public static string RESTORE;
        public static string BUY;
        /// <summary>
        /// VERIFY asks for a year of birth, and TIPS says that year is only used for the age check.
        /// TITLE heads the unlock-all offer, and DESCRIPTION lists the places it unlocks.
        /// </summary>
        public static string VERIFY;
        public static string TIPS;
        public static string TITLE;
        public static string DESCRIPTION;

        public TextConst()
        {
        }

        /// <summary>
        /// Reads Application.systemLanguage in each test. The branches check distinct enum values,
        /// so their order does not change which Init method runs.
        /// </summary>
        public static void InitLanguage()
        {
            // Both the generic Chinese value and ChineseSimplified get simplified text; only
            // ChineseTraditional gets traditional characters.
            if (Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified)
            {
                InitChineseSimplified();
            }
            else if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
            {
                InitChineseTraditional();
            }
            else if (Application.systemLanguage == SystemLanguage.Danish)
            {
                InitDanish();
            }
            else if (Application.systemLanguage == SystemLanguage.Dutch)
            {
                InitDutch();
            }
            else if (Application.systemLanguage == SystemLanguage.Finnish)
            {
                InitFinnish();
            }
            else if (Application.systemLanguage == SystemLanguage.French)
            {
                InitFrench();
            }
            else if (Application.systemLanguage == SystemLanguage.German)
            {
                InitGerman();
            }
            else if (Application.systemLanguage == SystemLanguage.Indonesian)
            {
                InitIndonesian();
            }
            else if (Application.systemLanguage == SystemLanguage.Italian)
            {
                InitItalian();
            }
            else if (Application.systemLanguage == SystemLanguage.Japanese)
            {
                InitJapanese();
            }
            else if (Application.systemLanguage == SystemLanguage.Korean)
            {
                InitKorean();
            }
            else if (Application.systemLanguage == SystemLanguage.Portuguese)
            {
                InitPortuguese();
            }
            else if (Application.systemLanguage == SystemLanguage.Russian)
            {
                InitRussian();
            }
            else if (Application.systemLanguage == SystemLanguage.Spanish)
            {
                InitSpanish();
            }
            else if (Application.systemLanguage == SystemLanguage.Swedish)
            {
                InitSwedish();
            }
            else if (Application.systemLanguage == SystemLanguage.Turkish)
            {
                InitTurkish();
            }
            else
            {
                // Fallback for every language not tested above, for example a Norwegian or Arabic
                // device, and also for SystemLanguage.Unknown.
                InitEnglish();
            }
        }

        /// <summary>
        /// Private, like InitChineseTraditional, InitEnglish and InitDanish, so these four are
        /// reachable only through InitLanguage. The other Init methods are public and can be called
        /// directly.
        /// </summary>
        static void InitChineseSimplified()
        {
            // Every Init method sets the same six fields. A field added to the class needs an
            // assignment in each of them, or it keeps whatever an earlier call left there, which
            // is null if no Init method has run.
            RESTORE = "恢复购买";
            BUY = "购买";
            VERIFY = "请输入你的出生年份以继续";
            TIPS = "该信息仅用于年龄验证并不会被存储";
            TITLE = "解锁全部";
            // Lists the unlocked areas in one comma-separated string, so whatever shows it gets no
            // separate entry per area.
            DESCRIPTION = "海滩美食街，衣服店，美发沙龙，SPA沙龙，车场";
        }

        static void InitChineseTraditional()
        {
            RESTORE = "恢復購買";
            BUY = "購買";
            VERIFY = "請輸入你的出生年份以繼續";
            TIPS = "該信息僅用於年齡驗證並不會被存儲";
            TITLE = "解鎖全部";
            DESCRIPTION = "海灘美食街，衣服店，美髮沙龍，SPA沙龍，車場";
        }

        /// <summary>
        /// The English set doubles as the fallback, so a wrong text here shows on every device
        /// whose language has no branch of its own.
        /// </summary>
        static void InitEnglish()
        {
            RESTORE = "Restore purchases";
            BUY = "Buy";
            VERIFY = "Please verify your year of birth to continue";
            TIPS = "This information is only used for age verification and is never stored";
            TITLE = "Unlock all";
            DESCRIPTION = "Beach Food Street, Clothing Store, Hair salon, SPA Salon and Car Yard";
        }

        static void InitDanish()
        {
            RESTORE = "Gendan køb";
            BUY = "Køb";
            VERIFY = "Bekræft venligst dit fødselsår for at fortsætte";
            TIPS = "Denne information bruges kun til aldersverificering og opbevares aldrig";
            TITLE = "Lås op alle";
            DESCRIPTION = "Strandgade Mad, tøjforretning, frisør, Spa med og bil værftet";
        }

        /// <summary>
        /// Public, so calling it directly sets the Dutch texts whatever the device language is,
        /// until InitLanguage or another Init method runs.
        /// </summary>
        public static void InitDutch()
        {
            RESTORE = "Herstel aankopen";
            BUY = "Kopen";
            VERIFY = "Kies je geboortejaar om verder te gaan";
            TIPS = "De informatie wordt alleen gebruikt om je leeftijd te controleren en wordt niet opgeslagen";
            TITLE = "Ontgrendel alles";
            DESCRIPTION = "Strand-kost Straat, Kledingzaak, Kapsalon, SPA-Salon en Autobedrijf";
        }

        /// <summary>
        /// Like the other public Init methods, it can be called after InitLanguage to switch
        /// language at runtime. A caller that already copied a string reference keeps the old text,
        /// since only the static fields are reassigned.
        /// </summary>
        public static void InitFinnish()
        {
            RESTORE = "Restore purchases";
            BUY = "Buy";
            VERIFY = "Jatka vahvistamalla syntymävuotesi";
            TIPS = "Tätä tietoa käytetään ainoastaan iän varmistamiseen| eikä sitä tallenneta";
            TITLE = "Avaa kaikki";
            DESCRIPTION = "Beach Ruokakauppa, vaate kauppa , kampaamo, Spa-Lounge ja auton pihalla";
        }

        public static void InitFrench()
        {
            RESTORE = "Restaurer les achats intégrés";
            BUY = "Acheter";
            VERIFY = "Veuillez vérifier votre année de naissance pour continuer";
            TIPS = "Cette information est uniquement utilisée pour la vérification de l'âge et elle n'est jamais stockée";
            TITLE = "Débloquer tout";
            DESCRIPTION = "Rue Nourriture de Plage, Magasin de vêtements, Salon de coiffure, Salon SPA et Car Yard";
        }

        public static void InitGerman()
        {
            RESTORE = "Käufe wiederherst";
            BUY = "Kaufen";
            VERIFY = "Bitte bestätigen sie ihr Geburtsjahr zum Fortfahren";
            TIPS = "Diese Daten werden nur zur Verifikation genutzt und niemals gespeichert";
            TITLE = "Schalte alle frei";
            DESCRIPTION = "Food-Street am Strand, Bekleidungsgeschäft,, Friseursalon, Wellness-Salon und Autohaus";
        }

        public static void InitIndonesian()
        {
            RESTORE = "Pulihkan Pembelian";
            BUY = "Beli";
            VERIFY = "Mohon verifikasikan tahun kelahiran Anda untuk melanjutkan";
            TIPS = "Informasi ini hanya digunakan untuk verifikasi usia dan tidak akan disimpan";
            TITLE = "Buka kunci semua";
            DESCRIPTION = "Makanan Jajanan Pantai, Toko Pakaian, Salon rambut, Salon SPA, dan Bengkel Mobil";
        }

        public static void InitItalian()
        {
            RESTORE = "Ripristina acquisti";
            BUY = "Acquista";
            VERIFY = "Per continuare| verifica il tuo anno di nascita";
            TIPS = "Questa informazione viene utilizzata solo per la verifica dell'età e non viene mai memorizzata";
            TITLE = "Sblocca tutto";
            DESCRIPTION = "Beach Food Street, Negozio di abbigliamento, Parrucchiere, Salone SPA e Car Yard";
        }

        public static void InitJapanese()
        {
            RESTORE = "購入を復元";
            BUY = "購入";
            VERIFY = "続行するには、生まれたとしを にんしょうする必要があります";
            TIPS = "この情報はねんれいにんしょう目的のみで使用され、保存されることはありません";
            TITLE = "すべてのロックを解除する";
            DESCRIPTION = "ビーチ沿いの露店、洋品店、美容室、スパサロン、駐車場";
        }

        public static void InitKorean()
        {
            RESTORE = "구매 복원";
            BUY = "구매";
            VERIFY = "Please verify your year of birth to continue";
            TIPS = "This information is only used for age verification and is never stored";
            TITLE = "모두 잠금 해제";
            DESCRIPTION = "해변의 푸드 거리, 옷 가게, 헤어 살롱, 스파 살롱 및 주차장";
        }

        public static void InitPortuguese()
        {
            RESTORE = "Restaurar compras";
            BUY = "Comprar";
            VERIFY = "Favor verificar o seu ano de nascimento para continuar";
            TIPS = "Esta informação é utilizada apenas para verificar a sua idade e nunca é guardada";
            TITLE = "Desbloquear todos";
            DESCRIPTION = "Rua de Comida de Praia, Loja de Roupas, Salão de Beleza, Salão SPA e Área de Carro";
        }

        public static void InitRussian()
        {
            RESTORE = "Восстановить покупки";
            BUY = "Купить";
            VERIFY = "Для продолжения укажите свой год рождения";
            TIPS = "Данная информация используется для проверки возраста и не сохраняется нами";
            TITLE = "Разблокировать все";
            DESCRIPTION = "пляжная улица,магазин одежды,парикмахерская,СПА-салон и автостоянка";
        }

        public static void InitSpanish()
        {
            RESTORE = "Restaurar compras";
            BUY = "Comprar";
            VERIFY = "Indica tu año de nacimiento para poder continuar";
            TIPS = "Esta información es utilizada únicamente para comprobar la edad";
            TITLE = "Desbloquear todo";
            DESCRIPTION = "Calle de comida playera, Tienda de ropa,, Peluquería, Salón de Spa y Aparcamiento";
        }

        public static void InitSwedish()
        {
            RESTORE = "Återställ köp";
            BUY = "Köp";
            VERIFY = "Vänligen bekräfta ditt födelseår för att fortsätta";
            TIPS = "Denna uppgift används endast för åldersverifiering och lagras aldrig";
            TITLE = "Unlock all";
            DESCRIPTION = "Beach Food Street, Clothing Store, Hair salon, SPA Salon and Car Yard";
        }

        public static void InitTurkish()
        {
            RESTORE = "Satın Alınanı Yükle";
            BUY = "Satın Al";
            VERIFY = "Devam etmek için lütfen doğum tarihini gir";
            TIPS = "Bu bilgi sadece yaş onayı için kullanılmaktadır ve asla kaydedilmez";
            TITLE = "Tümünü aç";
            DESCRIPTION = "Plaj Yemek Sokağı, Giyim Mağazası, Kuaför salonu, SPA Salonu ve Araba Deposu";
        }
    }
}
