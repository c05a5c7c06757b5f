/*
 * Holds app-wide state in static fields shared by the other components: intro and menu-animation
 * flags, contest settings, links, the AR monument groups, localization keys and user form values.
 */
using UnityEngine;

public class DataModel : MonoBehaviour
{
	public static bool INTRO_ENDED = false;

	public static bool CONCORSO_FORCE_ENABLE = false;
	public static string CONCORSO_START_AT = "2016-07-08 00:00:00";
	public static string CONCORSO_END_AT = "2016-09-18 23:59:59";

	/// <summary>
	/// AppMenu sets this when a menu tween starts and clears it when the tween ends; gestures and
	/// toggles are ignored while it is true.
	/// </summary>
	public static bool IS_OPEN_ANIMATION_IN_PROGRESS = false;

	public static string SERVICES_URL = "http://services.example/api/";

	public static string URL_REGOLAMENTO_IT = "http://www.mall-portal.example/regolamento.pdf";
	public static string URL_REGOLAMENTO_EN = "http://www.mall-portal.example/regolamentoENG.pdf";

	public static bool SHOW_MONUMENTI_PICCOLI = true;
	/// <summary>
	/// DetectCurrentARImageTarget assigns these each time it spawns the monument prefab, and they
	/// refer to children of that instance.
	/// </summary>
	public static GameObject MONUMENTI_PICCOLI = null;
	public static GameObject MONUMENTI_GRANDI = null;

	public static string NOME_MONUMENTO_ATTIVO = string.Empty;

	public static string[] CENTRI = { "Foggia", "Barletta", "Andria", "Bari Santa Caterina", "Bari Pasteur", "Bari Japigia", "Taranto", "Lecce" };
	/// <summary>
	/// Returns a 1-based ID from an exact, case-sensitive match on CENTRI, so the first entry gives
	/// 1. Returns 0 when nothing matches or the array is null.
	/// </summary>
	public static int GetIDCentroByName (string name)
	{
		if (CENTRI != null) {
			for (int i = 0; i < CENTRI.Length; i++) {
				if (CENTRI [i] == name) {
					return i + 1;
				}
			}
		}
		return 0;
	}

	public static string LOCAL_KEY_NOME = "Nome";
	public static string LOCAL_KEY_COGNOME = "Cognome";
	public static string LOCAL_KEY_CAP_NAZIONE = "CAPNazione";
	public static string LOCAL_KEY_SESSO = "Sesso";
	public static string LOCAL_KEY_CELLULARE = "Cellulare";
	public static string LOCAL_KEY_EMAIL = "Email";
	public static string LOCAL_PREMI = "Premi";

	public static string USER_NOME = string.Empty;
	public static string USER_COGNOME = string.Empty;
	public static string USER_CAP_NAZIONE = string.Empty;
	public static string USER_SESSO = string.Empty;
	public static string USER_CELLULARE = string.Empty;
	public static string USER_EMAIL = string.Empty;
	public static string PREMI_VINTI = string.Empty;

	public static bool FIRST_TIME_SHOW_FORM = true;
}
