/*
 * Maps a language tag to a fixed set of localized update-window strings plus the typeface to draw
 * them in, and picks a tag from the machine's UI culture. Tags are held in one case-insensitive
 * table: IsSupported and For test a tag against it exactly, and For returns the en-US entry when
 * the tag is missing. ResolveSystemLanguage only ever returns a key of that table or "en-US", so
 * its result can be handed straight to For. No state changes after the static table is built.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SGPDF_UpdateCheck;

/// <summary>
/// Localized strings for the update window. English (US) is the fallback for
/// any language we don't have a translation for.
///
/// FontFamily names the typeface used for this language's strings.
/// </summary>
internal sealed record Texts(
    string Heading,
    string Sub,
    string Current,
    string Latest,
    string Note,
    string Open,
    string Later,
    string Skip,
    string FontFamily)
{
    /// <summary>
    /// The product title is a single constant shared by every language. It is not one of the
    /// record's positional fields, so it is never translated.
    /// </summary>
    public const string Title = "SG PDF Pro";

    /// <summary>
    /// Keys compare with OrdinalIgnoreCase, so "KO-kr" finds "ko-KR". Most keys are full tags, but
    /// "bn" and "es" are bare language codes and only match a bare code or the two-letter fallback
    /// below. The "en-US" entry must stay, because For and the fallback index it directly.
    /// </summary>
    private static readonly Dictionary<string, Texts> All =
        new(System.StringComparer.OrdinalIgnoreCase)
        {
            ["ko-KR"] = new(
                Heading: "새 버전이 나왔습니다",
                Sub: "홈페이지에서 내려받아 설치해 주세요.",
                Current: "현재 버전",
                Latest: "새 버전",
                Note: "이 창은 새 버전 소식만 알려 드립니다. 자동으로 내려받거나 설치하지 않습니다.",
                Open: "홈페이지 열기",
                Later: "나중에",
                Skip: "이 버전은 다시 알리지 않기",
                FontFamily: "Malgun Gothic"),
            ["en-US"] = new(
                Heading: "A new version is available",
                Sub: "Download it from our website and install it.",
                Current: "Current version",
                Latest: "New version",
                Note: "This window only lets you know about a new version. Nothing is downloaded or installed automatically.",
                Open: "Open website",
                Later: "Later",
                Skip: "Don't remind me about this version",
                FontFamily: "Segoe UI"),
            ["ja-JP"] = new(
                Heading: "新しいバージョンが公開されました",
                Sub: "ホームページからダウンロードしてインストールしてください。",
                Current: "現在のバージョン",
                Latest: "新しいバージョン",
                Note: "このウィンドウは新しいバージョンのお知らせのみです。自動でダウンロードやインストールは行いません。",
                Open: "ホームページを開く",
                Later: "後で",
                Skip: "このバージョンは今後通知しない",
                FontFamily: "Yu Gothic UI"),
            ["zh-CN"] = new(
                Heading: "有新版本可用",
                Sub: "请从官网下载并安装。",
                Current: "当前版本",
                Latest: "新版本",
                Note: "此窗口仅通知新版本信息，不会自动下载或安装。",
                Open: "打开官网",
                Later: "稍后",
                Skip: "此版本不再提醒",
                FontFamily: "Microsoft YaHei UI"),
            ["zh-TW"] = new(
                Heading: "有新版本可用",
                Sub: "請從官網下載並安裝。",
                Current: "目前版本",
                Latest: "新版本",
                Note: "此視窗僅通知新版本資訊，不會自動下載或安裝。",
                Open: "開啟官網",
                Later: "稍後",
                Skip: "此版本不再提醒",
                FontFamily: "Microsoft JhengHei UI"),
            ["bn"] = new(
                Heading: "নতুন সংস্করণ পাওয়া যাচ্ছে",
                Sub: "আমাদের ওয়েবসাইট থেকে ডাউনলোড করে ইনস্টল করুন।",
                Current: "বর্তমান সংস্করণ",
                Latest: "নতুন সংস্করণ",
                Note: "এই উইন্ডো শুধু নতুন সংস্করণের খবর জানায়। স্বয়ংক্রিয়ভাবে কিছু ডাউনলোড বা ইনস্টল করা হয় না।",
                Open: "ওয়েবসাইট খুলুন",
                Later: "পরে",
                Skip: "এই সংস্করণের জন্য আর মনে করাবেন না",
                FontFamily: "Nirmala UI"),
            ["cs-CZ"] = new(
                Heading: "Je k dispozici nová verze",
                Sub: "Stáhněte ji z našeho webu a nainstalujte.",
                Current: "Aktuální verze",
                Latest: "Nová verze",
                Note: "Toto okno vás pouze informuje o nové verzi. Nic se automaticky nestahuje ani neinstaluje.",
                Open: "Otevřít web",
                Later: "Později",
                Skip: "Na tuto verzi už neupozorňovat",
                FontFamily: "Segoe UI"),
            ["de-DE"] = new(
                Heading: "Eine neue Version ist verfügbar",
                Sub: "Laden Sie sie von unserer Website herunter und installieren Sie sie.",
                Current: "Aktuelle Version",
                Latest: "Neue Version",
                Note: "Dieses Fenster informiert nur über eine neue Version. Es wird nichts automatisch heruntergeladen oder installiert.",
                Open: "Website öffnen",
                Later: "Später",
                Skip: "Für diese Version nicht mehr erinnern",
                FontFamily: "Segoe UI"),
            ["es"] = new(
                Heading: "Hay una nueva versión disponible",
                Sub: "Descárguela de nuestro sitio web e instálela.",
                Current: "Versión actual",
                Latest: "Nueva versión",
                Note: "Esta ventana solo le avisa de una nueva versión. No se descarga ni se instala nada automáticamente.",
                Open: "Abrir sitio web",
                Later: "Más tarde",
                Skip: "No volver a avisar de esta versión",
                FontFamily: "Segoe UI"),
            ["fr-FR"] = new(
                Heading: "Une nouvelle version est disponible",
                Sub: "Téléchargez-la sur notre site web, puis installez-la.",
                Current: "Version actuelle",
                Latest: "Nouvelle version",
                Note: "Cette fenêtre vous signale simplement une nouvelle version. Rien n'est téléchargé ni installé automatiquement.",
                Open: "Ouvrir le site web",
                Later: "Plus tard",
                Skip: "Ne plus me rappeler cette version",
                FontFamily: "Segoe UI"),
            ["hu-HU"] = new(
                Heading: "Új verzió érhető el",
                Sub: "Töltse le a weboldalunkról, és telepítse.",
                Current: "Jelenlegi verzió",
                Latest: "Új verzió",
                Note: "Ez az ablak csak értesít az új verzióról. Semmi sem töltődik le és nem települ automatikusan.",
                Open: "Weboldal megnyitása",
                Later: "Később",
                Skip: "Erről a verzióról ne emlékeztessen újra",
                FontFamily: "Segoe UI"),
            ["pl-PL"] = new(
                Heading: "Dostępna jest nowa wersja",
                Sub: "Pobierz ją z naszej strony internetowej i zainstaluj.",
                Current: "Bieżąca wersja",
                Latest: "Nowa wersja",
                Note: "To okno jedynie informuje o nowej wersji. Nic nie jest pobierane ani instalowane automatycznie.",
                Open: "Otwórz stronę",
                Later: "Później",
                Skip: "Nie przypominaj o tej wersji",
                FontFamily: "Segoe UI"),
            ["tr-TR"] = new(
                Heading: "Yeni bir sürüm çıktı",
                Sub: "Web sitemizden indirip kurun.",
                Current: "Geçerli sürüm",
                Latest: "Yeni sürüm",
                Note: "Bu pencere yalnızca yeni sürümü bildirir. Hiçbir şey otomatik olarak indirilmez veya kurulmaz.",
                Open: "Web sitesini aç",
                Later: "Daha sonra",
                Skip: "Bu sürüm için bir daha hatırlatma",
                FontFamily: "Segoe UI"),
        };

    /// <summary>Exact language tag exists (e.g. "ko-KR", "bn").</summary>
    public static bool IsSupported(string? code)
        => !string.IsNullOrWhiteSpace(code) && All.ContainsKey(code);

    /// <summary>
    /// Matching is exact apart from letter case, with no prefix fallback. "de-AT" therefore gets
    /// the English strings here, while ResolveSystemLanguage would map that culture to "de-DE".
    /// Callers wanting the nearest language should pass the resolved tag.
    /// </summary>
    public static Texts For(string? code) =>
        All.TryGetValue(code!, out var t) ? t : All["en-US"];

    /// <summary>
    /// Best language for this machine, falling back to English. Never throws.
    /// </summary>
    public static string ResolveSystemLanguage()
    {
        // Every step that reads the culture sits inside this try. Any exception skips the
        // remaining checks and ends at the English default below, so the method never throws.
        try
        {
            // CurrentUICulture is the user's display language, not the culture used for number or
            // date formatting.
            var ci = CultureInfo.CurrentUICulture;
            // ContainsKey ignores case, so the table's own key is looked up again and returned.
            // Callers then always get the table's spelling, for example "ko-KR" rather than a
            // differently cased culture name.
            if (All.ContainsKey(ci.Name))
                return All.Keys.First(k =>
                    string.Equals(k, ci.Name, System.StringComparison.OrdinalIgnoreCase));

            // Chinese needs a split; Traditional vs. Simplified by region/script,
            // which ".Name" already carries ("zh-TW" vs "zh-CN").
            if (ci.TwoLetterISOLanguageName == "zh")
            {
                // Checks substrings of the lowercased name. "zh-Hant-TW" contains "hant" and
                // "zh-HK" contains "hk", so both give "zh-TW". "zh-SG", "zh-Hans" and a plain "zh"
                // contain none of the markers and give "zh-CN". Both results are table keys.
                var name = ci.Name.ToLowerInvariant();
                return name.Contains("tw") || name.Contains("hk") || name.Contains("mo")
                    || name.Contains("hant")
                    ? "zh-TW"
                    : "zh-CN";
            }

            // Falls back to the two-letter language code, matching either a key that starts with
            // "code-" or a bare key equal to it. "de-AT" gives "de" and matches "de-DE", while
            // "es-MX" gives "es" and matches the bare "es" key. Chinese is settled above, so each
            // code here matches at most one key and the order of Keys does not matter.
            var two = ci.TwoLetterISOLanguageName;
            var match = All.Keys.FirstOrDefault(k =>
                k.StartsWith(two + "-", System.StringComparison.OrdinalIgnoreCase)
                || string.Equals(k, two, System.StringComparison.OrdinalIgnoreCase));
            // A null result means the table has no entry for that language at all, as with
            // "pt-BR". The invariant culture's "iv" code also lands here.
            if (match is not null) return match;
        }
        catch { /* fall through */ }
        // This point is reached when no rule matched or when an exception was caught above. Both
        // cases yield English.
        return "en-US";
    }
}
