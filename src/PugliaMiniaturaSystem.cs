/*
 * Runs the concorso flow: the player enters an AR view, picks an entry by name, takes a
 * screenshot, fills in a registration form the first time, chooses a center from a toggle list and
 * uploads the photo, then sees haiVintoPanel or nonHaiVintoPanel. Four concorso pages slide
 * sideways by one canvas width, read in Start. The slides use iTween value tweens whose update and
 * completion callbacks are named by string, so those method names must match the hashes. Shared
 * DataModel statics hold the user data, the won-prizes JSON and IS_OPEN_ANIMATION_IN_PROGRESS, a
 * lock that BackToConcorso, OpenFormSection and OpenShoppingCenterListSection check and set and
 * that a later callback clears. Screenshot results arrive through ScreenshotManager events
 * subscribed in OnEnable, and the texture is kept for the upload coroutine. User data and prizes
 * persist in PlayerPrefs.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using SimpleJSON;

/// <summary>
/// Works against a fixed scene hierarchy. Besides the Inspector references below, children are
/// found with transform.Find by exact names such as "Step 1", "Photo", "Page 3
/// ScrollRect"/"Content" or "Centri", so renaming those scene objects changes what this class
/// reaches.
/// </summary>
public class PugliaMiniaturaSystem : MonoBehaviour {

    public AppMenu menu;

    public GameObject mainView;

    public GameObject loading;

    public GameObject alert;

	/// <summary>
	/// Switched together with DataModel.MONUMENTI_PICCOLI: OnMonumentoScelto hides it and
	/// OnBackListaMonumenti shows it again.
	/// </summary>
	public GameObject lightMonumentiPiccoli;

    /// <summary>
    /// Holds the "Step 1" and "Step 2" children that OnOpenAR, OnMonumentoScelto and
    /// OnBackListaMonumenti switch between; it is also hidden while a screenshot is captured.
    /// </summary>
    public GameObject UIARContainer;

    public GameObject TreDARContainer;

    /// <summary>
    /// Page brought back by BackToConcorso and TakeScreenShotAgain and hidden by ScreenshotSaved;
    /// its parent is the object OnBackToHome deactivates.
    /// </summary>
    public GameObject concorsoPage1;

    /// <summary>
    /// Shows the captured photo with the "Gioca Button" and "Scatta Ancora Button" pair; it slides
    /// out when page 1, the form or the center list slides in.
    /// </summary>
    public GameObject concorsoPage2;

    /// <summary>
    /// Registration form page whose inputs OpenFormSection clears and OnAgreeRegistration reads.
    /// </summary>
    public GameObject concorsoPage3;

    /// <summary>
    /// Center list page: each child of "Centri" is a Toggle with a "Label" Text, read by
    /// OnSendPhoto.
    /// </summary>
    public GameObject concorsoPage4;

    public GameObject backButton;

    public GameObject sectionTitle;

    public GameObject nonHaiVintoPanel;

    public GameObject haiVintoPanel;

    /// <summary>
    /// Activated when at least one prize is stored, either in Start or after a winning play;
    /// nothing in this class deactivates it.
    /// </summary>
    public GameObject premiVintiMenuItem;

    private delegate void HideAlertCallback();

    /// <summary>
    /// Texture from the last ScreenshotTaken event, shown on page 2 and PNG-encoded by SendGiocata.
    /// OnExitGiocaMenuItemClick clears it, so ScreenshotSaved holds the reference across that call.
    /// </summary>
    private Texture2D _savedImage;

    /// <summary>
    /// Canvas width, used as the slide distance for every page tween and as the divisor for the
    /// page fades. It is read once in Start and stays 0 if no object named "Canvas" with a
    /// RectTransform is found.
    /// </summary>
    private float _viewportWidth;

    /// <summary>
    /// Cached on first use by whichever method needs the title Text first.
    /// </summary>
    private Text _sectionTitleText;

    /// <summary>
    /// Cached on first use from the back button's "Icon" child.
    /// </summary>
    private Image _backButtonImage;

    /// <summary>
    /// Run once by HideAlert. Only the failed checks in OnAgreeRegistration set it, so that the
    /// input which failed gets focus after the alert closes.
    /// </summary>
    private HideAlertCallback _hideAlertCallback;

    void Start() {
        // The width is read once here; a later change of canvas size is not picked up, so page
        // offsets keep using this value.
        GameObject canvas = GameObject.Find("Canvas");
        if (canvas != null) {
            RectTransform crt = canvas.GetComponent<RectTransform>();
            if (crt != null) {
                _viewportWidth = crt.sizeDelta.x;
            }
        }
        // Registration data and prizes saved by earlier runs are read back.
        DataModel.USER_NOME = PlayerPrefs.GetString(DataModel.LOCAL_KEY_NOME, string.Empty);
        DataModel.USER_COGNOME = PlayerPrefs.GetString(DataModel.LOCAL_KEY_COGNOME, string.Empty);
        DataModel.USER_CAP_NAZIONE = PlayerPrefs.GetString(DataModel.LOCAL_KEY_CAP_NAZIONE, string.Empty);
        DataModel.USER_SESSO = PlayerPrefs.GetString(DataModel.LOCAL_KEY_SESSO, string.Empty);
        DataModel.USER_EMAIL = PlayerPrefs.GetString(DataModel.LOCAL_KEY_EMAIL, string.Empty);
        DataModel.USER_CELLULARE = PlayerPrefs.GetString(DataModel.LOCAL_KEY_CELLULARE, string.Empty);
        DataModel.PREMI_VINTI = PlayerPrefs.GetString(DataModel.LOCAL_PREMI, string.Empty);
        // The stored text is expected in the {"premi":[...]} layout that ShowResultGiocata writes.
        // The menu item is switched on only when that array holds at least one entry; otherwise it
        // keeps its state from the scene.
        JSONNode premi = JSON.Parse(DataModel.PREMI_VINTI);
        if (premiVintiMenuItem != null && premi != null && premi["premi"].AsArray != null && premi["premi"].AsArray.Count > 0) {
            premiVintiMenuItem.SetActive(true);
        }
    }

    /// <summary>
    /// Enters the AR view at "Step 1" and hides the menu and main view. Nothing happens unless both
    /// AR containers are assigned.
    /// </summary>
    public void OnOpenAR() {
        if (UIARContainer != null && TreDARContainer != null) {
            UIARContainer.SetActive(true);
            UIARContainer.transform.Find("Step 1").gameObject.SetActive(true);
            UIARContainer.transform.Find("Step 2").gameObject.SetActive(false);
            TreDARContainer.SetActive(true);
            if (menu != null) {
                menu.gameObject.SetActive(false);
            }
            if (mainView != null) {
                mainView.SetActive(false);
            }
			// Resets the shared AR state so the small set shows first and no entry is active. The
			// set references are dropped here, so the null checks in OnMonumentoScelto and
			// OnBackListaMonumenti skip them until they are set again.
			DataModel.SHOW_MONUMENTI_PICCOLI = true;
			DataModel.MONUMENTI_PICCOLI = null;
			DataModel.MONUMENTI_GRANDI = null;
			DataModel.NOME_MONUMENTO_ATTIVO = string.Empty;
        }
    }

    /// <summary>
    /// Leaves the AR view for the menu and main view. The title and back button are first forced to
    /// full opacity and made active, because the fade tweens elsewhere can leave their alpha below
    /// 1.
    /// </summary>
    public void OnExitGiocaMenuItemClick() {
        if (UIARContainer != null && TreDARContainer != null) {
            if (sectionTitle != null) {
                if (_sectionTitleText == null) {
                    _sectionTitleText = sectionTitle.GetComponent<Text>();
                }
                Color col = _sectionTitleText.color;
                col.a = 1;
                _sectionTitleText.color = col;
                if (!sectionTitle.gameObject.activeSelf) {
                    sectionTitle.gameObject.SetActive(true);
                }
            }
            if (backButton != null) {
                if (_backButtonImage == null) {
                    _backButtonImage = backButton.transform.Find("Icon").gameObject.GetComponent<Image>();
                }
                Color col = _backButtonImage.color;
                col.a = 1;
                _backButtonImage.color = col;
                if (!backButton.gameObject.activeSelf) {
                    backButton.gameObject.SetActive(true);
                }
            }
            UIARContainer.SetActive(false);
            TreDARContainer.SetActive(false);
            if (menu != null) {
                menu.gameObject.SetActive(true);
            }
            if (mainView != null) {
                mainView.SetActive(true);
            }
			// Same reset as OnOpenAR, plus dropping the captured texture; a caller that still
			// needs the texture must keep its own reference.
			DataModel.SHOW_MONUMENTI_PICCOLI = true;
			DataModel.MONUMENTI_PICCOLI = null;
			DataModel.MONUMENTI_GRANDI = null;
			DataModel.NOME_MONUMENTO_ATTIVO = string.Empty;
            _savedImage = null;
        }
    }

    /// <summary>
    /// The handlers are attached only while the component is enabled; OnDisable removes the same
    /// two, so a disabled or destroyed object receives no screenshot callbacks.
    /// </summary>
    void OnEnable() {
        ScreenshotManager.OnScreenshotTaken += ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved += ScreenshotSaved;
    }

    void OnDisable() {
        ScreenshotManager.OnScreenshotTaken -= ScreenshotTaken;
        ScreenshotManager.OnScreenshotSaved -= ScreenshotSaved;
    }

    /// <summary>
    /// Undoes what TakeScreenShot and ScreenshotSaved hid: the AR overlay, back button, title and
    /// page 1. It then hides the photo page and re-enters AR at Step 1 through OnOpenAR, which also
    /// hides the menu and main view again.
    /// </summary>
    public void TakeScreenShotAgain() {
        if (UIARContainer != null) {
            UIARContainer.SetActive(true);
        }
        if (backButton != null) {
            backButton.SetActive(true);
        }
        if (sectionTitle != null) {
            sectionTitle.SetActive(true);
        }
        if (concorsoPage1 != null) {
            concorsoPage1.SetActive(true);
        }
        if (concorsoPage2 != null) {
            concorsoPage2.SetActive(false);
        }
        OnOpenAR();
    }

    public void BackToConcorso() {
        // Ignored while a page animation or the menu animation runs, or before the intro has
        // ended, so two tweens never drive the same pages at once.
        if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED) {
            return;
        }
        // Cleared only by ShowBackButtonOnBackConcorsoSectionAnimation, which is the update
        // callback of the last tween started below.
        DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
        SetEnableScrollableSections(false);
        if (concorsoPage1 != null) {
            RectTransform rt = concorsoPage1.GetComponent<RectTransform>();
            if (rt != null) {
                // Parks page 1 one width to the left so the tween can slide it in. For example,
                // with width 1080 its left is -1080 and its right is 1080.
                Utility.SetLeft(rt, -_viewportWidth);
                Utility.SetRight(rt, _viewportWidth);
                concorsoPage1.GetComponent<CanvasGroup>().alpha = 1;
                concorsoPage1.SetActive(true);
            }
            // Value runs from -width to 0 over 0.6 s, and BackConcorsoSectionAnimation moves page
            // 1 by it while pushing page 2 out. The title fades in after a 1 s delay and the back
            // button after 1.4 s.
            iTween.ValueTo(gameObject, iTween.Hash("from", -_viewportWidth, "to", 0, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "BackConcorsoSectionAnimation", "oncomplete", "BackConcorsoSectionAnimationComplete"));
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6f, "delay", 1f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnBackConcorsoSectionAnimation"));
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6f, "delay", 1.4f, "easetype", "easeoutquad", "onupdate", "ShowBackButtonOnBackConcorsoSectionAnimation"));
        }
    }

    void PlayShutterSound() {
    }

    /// <summary>
    /// Hides the AR overlay, back button and title before the capture, then asks ScreenshotManager
    /// to save. The flow continues in the ScreenshotTaken and ScreenshotSaved handlers.
    /// </summary>
    public void TakeScreenShot() {
        if (UIARContainer != null) {
            UIARContainer.SetActive(false);
        }
        if (backButton != null) {
            backButton.SetActive(false);
        }
        if (sectionTitle != null) {
            sectionTitle.SetActive(false);
        }
        PlayShutterSound();
        ScreenshotManager.SaveScreenshot("MyScreenshot", "ZalmeTec", "jpeg");
    }

    /// <summary>
    /// Keeps the texture for the preview and the upload. ScreenshotSaved shows it only if this
    /// handler has already run; otherwise the photo sprite is left unchanged.
    /// </summary>
    void ScreenshotTaken(Texture2D image) {
        _savedImage = image;
    }

    /// <summary>
    /// Moves from page 1 to the photo page: it shows the capture, decides whether the play button
    /// appears, places page 2 on screen, then leaves AR while keeping the title and back button
    /// hidden.
    /// </summary>
    void ScreenshotSaved(string path) {
        if (concorsoPage1 != null) {
            concorsoPage1.SetActive(false);
        }
        if (concorsoPage2 != null) {
            GameObject goPhoto = concorsoPage2.transform.Find("Photo").gameObject;
            if (goPhoto != null) {
                if (_savedImage != null) {
                    Image photo = goPhoto.GetComponent<Image>();
                    if (photo != null) {
                        // The sprite covers the whole texture with a centered pivot.
                        photo.sprite = Sprite.Create(_savedImage, new Rect(0, 0, _savedImage.width, _savedImage.height), new Vector2(.5f, .5f));
                    }
                }
                // The play button is shown when CONCORSO_FORCE_ENABLE is set or the current local
                // time is not later than CONCORSO_END_AT.
                bool showGiocaButton = DataModel.CONCORSO_FORCE_ENABLE;
                if (!showGiocaButton) {
                    CultureInfo culture = new System.Globalization.CultureInfo("it-IT");
                    // The layout is zero-padded with the largest unit first, so for an end value
                    // in the same layout text order follows time order. An equal string still
                    // counts as open, because the test is <= 0.
                    string currentDate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", culture);
                    if (currentDate.CompareTo(DataModel.CONCORSO_END_AT) <= 0) {
                        showGiocaButton = true;
                    }
                }
                GameObject goGiocaButton = concorsoPage2.transform.Find("Gioca Button").gameObject;
                GameObject goScattaAnchoraButton = concorsoPage2.transform.Find("Scatta Ancora Button").gameObject;
                // The "Scatta Ancora" button moves to a fixed y offset when the play button is
                // shown and back to y 0 when it is hidden.
                if (showGiocaButton) {
                    RectTransform rtScattaAnchoraButton = goScattaAnchoraButton.GetComponent<RectTransform>();
                    Vector2 ancp1 = rtScattaAnchoraButton.anchoredPosition;
                    ancp1.y = -484;
                    rtScattaAnchoraButton.anchoredPosition = ancp1;
                    goGiocaButton.SetActive(true);
                } else {
                    goGiocaButton.SetActive(false);
                    RectTransform rtScattaAnchoraButton = goScattaAnchoraButton.GetComponent<RectTransform>();
                    Vector2 ancp1 = rtScattaAnchoraButton.anchoredPosition;
                    ancp1.y = 0;
                    rtScattaAnchoraButton.anchoredPosition = ancp1;
                }
                RectTransform rt = concorsoPage2.GetComponent<RectTransform>();
                if (rt != null) {
                    // Page 2 is set full-width on screen at full opacity, which undoes any offset
                    // or fade left by an earlier slide-out.
                    Utility.SetLeft(rt, 0);
                    Utility.SetRight(rt, 0);
                    concorsoPage2.GetComponent<CanvasGroup>().alpha = 1;
                }
                concorsoPage2.SetActive(true);
                GameObject didascalia = concorsoPage2.transform.Find("Didascalia").gameObject;
                if (didascalia != null) {
                    didascalia.GetComponent<FadeCanvasGroupWithDelay>().Reset();
                    didascalia.GetComponent<FadeCanvasGroupWithDelay>().StartHide();
                }
            }
        }
        // OnExitGiocaMenuItemClick clears _savedImage, so the reference is held and put back
        // afterwards; without this SendGiocata would find no texture and send nothing.
        Texture2D store = _savedImage;
        // Returns from AR to the menu and main view. That call also reactivates the title and back
        // button, which the two blocks below hide again while page 2 is shown.
        OnExitGiocaMenuItemClick();
        _savedImage = store;
        if (sectionTitle != null) {
            sectionTitle.gameObject.SetActive(false);
        }
        if (backButton != null) {
            backButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The form is opened only while FIRST_TIME_SHOW_FORM is set, and ShowResultGiocata clears it.
    /// Otherwise the center list slides in directly from the photo page.
    /// </summary>
    public void OnSendPhotoToCompetition() {
        if (DataModel.FIRST_TIME_SHOW_FORM) {
            OpenFormSection();
        } else {
            OpenShoppingCenterListSection(false);
        }
    }

    /// <summary>
    /// Checks the fields in a fixed order (nome, cognome, email, cellulare) and stops at the first
    /// failure with an alert. CAP_Nazione and sesso are read but not checked. Only when every check
    /// passes are the values stored and the center list opened.
    /// </summary>
    public void OnAgreeRegistration() {
        bool fieldsValid = false;
        string nome = string.Empty;
        string cognome = string.Empty;
        string capNazione = string.Empty;
        string sesso = string.Empty;
        string email = string.Empty;
        string cellulare = string.Empty;
        if (concorsoPage3 != null) {
            GameObject goContent = concorsoPage3.transform.Find("Page 3 ScrollRect").Find("Content").gameObject;
            if (goContent != null) {
                GameObject goInputNome = goContent.transform.Find("Input Nome").gameObject;
                if (goInputNome != null) {
                    InputField inpNome = goInputNome.GetComponent<InputField>();
                    if (inpNome != null) {
                        nome = inpNome.text.Trim();
                        // The trimmed length must be at least 3: "Al" fails and "Ada" passes. The
                        // same rule applies to cognome below.
                        if (nome == string.Empty || nome.Length <= 2) {
                            // Stored before ShowAlert so HideAlert can focus this input and scroll
                            // the form content back to the top once the alert is dismissed.
                            _hideAlertCallback = delegate () {
                                inpNome.ActivateInputField();
                                inpNome.Select();
                                RectTransform rt = goContent.GetComponent<RectTransform>();
                                Vector2 anchoredPosition = rt.anchoredPosition;
                                anchoredPosition.y = 0;
                                rt.anchoredPosition = anchoredPosition;
                            };
                            ShowAlert(LanguageManager.Instance.GetTextValue("ATTENZIONE"), LanguageManager.Instance.GetTextValue("CAMPO_NOME_NON_VALIDO"));
                            return;
                        }
                    }
                }
                GameObject goInputCognome = goContent.transform.Find("Input Cognome").gameObject;
                if (goInputCognome != null) {
                    InputField inpCognome = goInputCognome.GetComponent<InputField>();
                    if (inpCognome != null) {
                        cognome = inpCognome.text.Trim();
                        if (cognome == string.Empty || cognome.Length <= 2) {
                            _hideAlertCallback = delegate () {
                                inpCognome.ActivateInputField();
                                inpCognome.Select();
                                RectTransform rt = goContent.GetComponent<RectTransform>();
                                Vector2 anchoredPosition = rt.anchoredPosition;
                                anchoredPosition.y = 0;
                                rt.anchoredPosition = anchoredPosition;
                            };
                            ShowAlert(LanguageManager.Instance.GetTextValue("ATTENZIONE"), LanguageManager.Instance.GetTextValue("CAMPO_COGNOME_NON_VALIDO"));
                            return;
                        }
                    }
                }
                // Taken as typed, with no check; it may be empty.
                GameObject goInputCapNazione = goContent.transform.Find("Input CAP_Nazione").gameObject;
                if (goInputCapNazione != null) {
                    InputField inpCapNazione = goInputCapNazione.GetComponent<InputField>();
                    if (inpCapNazione != null) {
                        capNazione = inpCapNazione.text.Trim();
                    }
                }
                GameObject goSesso = goContent.transform.Find("Sesso").gameObject;
                if (goSesso != null) {
                    GameObject goToggleMaschio = goSesso.transform.Find("Toggle Maschio").gameObject;
                    if (goToggleMaschio != null) {
                        Toggle tgMaschio = goToggleMaschio.GetComponent<Toggle>();
                        if (tgMaschio != null) {
                            // Sesso stays empty when neither toggle is on. If both were on, "F"
                            // would win because the second toggle is read last.
                            if (tgMaschio.isOn) {
                                sesso = "M";
                            }
                        }
                    }
                    GameObject goToggleFemmina = goSesso.transform.Find("Toggle Femmina").gameObject;
                    if (goToggleFemmina != null) {
                        Toggle tgFemmina = goToggleFemmina.GetComponent<Toggle>();
                        if (tgFemmina != null) {
                            if (tgFemmina.isOn) {
                                sesso = "F";
                            }
                        }
                    }
                }
                GameObject goInputEmail = goContent.transform.Find("Input Email").gameObject;
                if (goInputEmail != null) {
                    InputField inpEmail = goInputEmail.GetComponent<InputField>();
                    if (inpEmail != null) {
                        email = inpEmail.text.Trim();
                        // Needs at least 3 characters and must also pass TestEmail.IsEmail.
                        if (email == string.Empty || email.Length <= 2 || !TestEmail.IsEmail(email)) {
                            _hideAlertCallback = delegate () {
                                inpEmail.ActivateInputField();
                                inpEmail.Select();
                                RectTransform rt = goContent.GetComponent<RectTransform>();
                                Vector2 anchoredPosition = rt.anchoredPosition;
                                anchoredPosition.y = 0;
                                rt.anchoredPosition = anchoredPosition;
                            };
                            ShowAlert(LanguageManager.Instance.GetTextValue("ATTENZIONE"), LanguageManager.Instance.GetTextValue("CAMPO_EMAIL_NON_VALIDO"));
                            return;
                        }
                    }
                }
                GameObject goInputCellulare = goContent.transform.Find("Input Cellulare").gameObject;
                if (goInputCellulare != null) {
                    InputField inpCellulare = goInputCellulare.GetComponent<InputField>();
                    if (inpCellulare != null) {
                        cellulare = inpCellulare.text.Trim();
                        // Optional: an empty field passes, and anything else must pass
                        // TestPhoneNumber.IsPhoneNumber.
                        if (cellulare != string.Empty && !TestPhoneNumber.IsPhoneNumber(cellulare)) {
                            _hideAlertCallback = delegate () {
                                inpCellulare.ActivateInputField();
                                inpCellulare.Select();
                                RectTransform rt = goContent.GetComponent<RectTransform>();
                                Vector2 anchoredPosition = rt.anchoredPosition;
                                anchoredPosition.y = 0;
                                rt.anchoredPosition = anchoredPosition;
                            };
                            ShowAlert(LanguageManager.Instance.GetTextValue("ATTENZIONE"), LanguageManager.Instance.GetTextValue("CAMPO_CELLULARE_NON_VALIDO"));
                            return;
                        }
                    }
                }
                // Reached only when the form content object was found and no check returned early.
                fieldsValid = true;
            }
        }
        // fieldsValid is true only when every check above has passed. The values are saved to
        // PlayerPrefs and to DataModel before moving on.
        if (fieldsValid) {
            // The PlayerPrefs copies are what Start reads on the next launch; the DataModel copies
            // are what SendGiocata posts.
            PlayerPrefs.SetString(DataModel.LOCAL_KEY_NOME, nome);
            DataModel.USER_NOME = nome;
            PlayerPrefs.SetString(DataModel.LOCAL_KEY_COGNOME, cognome);
            DataModel.USER_COGNOME = cognome;
            PlayerPrefs.SetString(DataModel.LOCAL_KEY_CAP_NAZIONE, capNazione);
            DataModel.USER_CAP_NAZIONE = capNazione;
            PlayerPrefs.SetString(DataModel.LOCAL_KEY_SESSO, sesso);
            DataModel.USER_SESSO = sesso;
            PlayerPrefs.SetString(DataModel.LOCAL_KEY_EMAIL, email);
            DataModel.USER_EMAIL = email;
            PlayerPrefs.SetString(DataModel.LOCAL_KEY_CELLULARE, cellulare);
            DataModel.USER_CELLULARE = cellulare;
            // true selects the slide from the form page. If the animation guard rejects the call,
            // the data stays saved but no page opens.
            OpenShoppingCenterListSection(true);
        }
    }

    /// <summary>
    /// Writes the title and message into Panel/Title and Panel/Message of the alert object and
    /// shows it. It leaves _hideAlertCallback alone, so callers that need one set it beforehand.
    /// </summary>
    void ShowAlert(string title, string message) {
        if (alert != null) {
            GameObject goTitle = alert.transform.Find("Panel").Find("Title").gameObject;
            if (goTitle != null) {
                Text txtTitle = goTitle.GetComponent<Text>();
                if (txtTitle != null) {
                    txtTitle.text = title;
                }
            }
            GameObject goMessage = alert.transform.Find("Panel").Find("Message").gameObject;
            if (goMessage != null) {
                Text txtMessage = goMessage.GetComponent<Text>();
                if (txtMessage != null) {
                    txtMessage.text = message;
                }
            }
            alert.SetActive(true);
        }
    }

    /// <summary>
    /// Runs the pending callback at most once and then clears it. A later alert raised without a
    /// callback, such as a server error or a missing center, therefore closes without refocusing a
    /// form field.
    /// </summary>
    public void HideAlert() {
        if (alert != null) {
            alert.SetActive(false);
        }
        if (_hideAlertCallback != null) {
            _hideAlertCallback();
            _hideAlertCallback = null;
        }
    }

    /// <summary>
    /// The first toggled-on child of "Centri" wins, and its "Label" text is the center name passed
    /// to SendGiocata. With no toggle on, or a blank label, an alert is shown and nothing is sent.
    /// </summary>
    public void OnSendPhoto() {
        string nomeCentro = string.Empty;
        if (concorsoPage4 != null) {
            GameObject goContent = concorsoPage4.transform.Find("Page 4 ScrollRect").Find("Content").gameObject;
            if (goContent != null) {
                Transform centri = goContent.transform.Find("Centri");
                if (centri != null) {
                    foreach (Transform item in centri) {
                        Toggle tgCentro = item.GetComponent<Toggle>();
                        if (tgCentro != null) { 
                            if (tgCentro.isOn) {
                                Transform lblCentro = item.Find("Label");
                                if (lblCentro != null) {
                                    Text name = lblCentro.GetComponent<Text>();
                                    if (name != null) {
                                        nomeCentro = name.text;
                                    }
                                }
                                break;
                            }
                        }
                    }
                    if (nomeCentro.Trim() == string.Empty) {
                        ShowAlert(LanguageManager.Instance.GetTextValue("ATTENZIONE"), LanguageManager.Instance.GetTextValue("SELEZIONARE_CENTRO"));
                        return;
                    }
                    if (loading != null) {
                        loading.SetActive(true);
                    }
                    // The loading overlay stays up until the coroutine hides it on an error path
                    // or ShowResultGiocata hides it.
                    StartCoroutine(SendGiocata(nomeCentro));
                }
            }
        }
    }

    /// <summary>
    /// Posts the stored user fields, the center id, the device id, a timestamp and the PNG of
    /// _savedImage as a multipart form, then maps the JSON reply to a result panel or an alert.
    /// Nothing is sent unless a captured texture exists.
    /// </summary>
    IEnumerator SendGiocata(string nomeCentro) {
        if (_savedImage != null) {
            byte[] bytes = _savedImage.EncodeToPNG();
            WWWForm form = new WWWForm();
            form.AddField("nome", DataModel.USER_NOME);
            form.AddField("cognome", DataModel.USER_COGNOME);
            form.AddField("nazioneCap", DataModel.USER_CAP_NAZIONE);
            form.AddField("sesso", DataModel.USER_SESSO);
            form.AddField("email", DataModel.USER_EMAIL);
            form.AddField("telefono", DataModel.USER_CELLULARE);
            // The center name chosen in OnSendPhoto is turned into the id the endpoint expects.
            form.AddField("idPuntoVendita", DataModel.GetIDCentroByName(nomeCentro));
            form.AddField("idu", SystemInfo.deviceUniqueIdentifier);
            // Current local time, in the default format of the device's current culture.
            form.AddField("ts", DateTime.Now.ToString());
            form.AddBinaryData("file", bytes, "screenShot.png", "image/png");
            // form.headers carries the multipart Content-Type with its boundary. Accept is added
            // to it, and the whole set is converted, because this WWW constructor takes a
            // Dictionary.
            Hashtable headers = form.headers;
            byte[] rawData = form.data;
            headers.Add("Accept", "application/json");
            Dictionary<string, string> httpHeaders = Utility.HashtableToDictionary(headers);
            WWW w = new WWW(DataModel.SERVICES_URL + "concorso/giocata", rawData, httpHeaders);
            yield return w;
            // Transport errors show the raw error text as the message instead of a localized one.
            if (w.error != null) {
                ShowAlert(LanguageManager.Instance.GetTextValue("ERRORE"), w.error);
                if (loading != null) {
                    loading.SetActive(false);
                }
            } else {
                // genericError collects every malformed or unexpected reply: an empty body,
                // unparsable JSON, a missing or unknown status, or a FAILED reply whose first
                // message is missing or not a handled code.
                bool genericError = false;
                if (w.bytes == null || w.bytes.Length == 0) {
                    genericError = true;
                } else {
                    string jsonData = System.Text.Encoding.UTF8.GetString(w.bytes, 0, w.bytes.Length);
                    if (jsonData == null || jsonData.Trim() == string.Empty) {
                        genericError = true;
                    } else {
                        JSONNode j = JSON.Parse(jsonData);
                        if (j == null) {
                            genericError = true;
                        } else {
                            string status = j["status"];
                            if (status == null) {
                                genericError = true;
                            } else if (status.Trim().ToUpper() == "FAILED") {
                                JSONArray msgs = j["validation_messages"].AsArray;
                                if (msgs == null || msgs.Count == 0) {
                                    genericError = true;
                                } else {
                                    // Only the first entry of validation_messages is considered.
                                    string msg = msgs[0];
                                    // These four codes, and a null entry, end in the generic
                                    // server error.
                                    if (msg == null || msg.Trim().ToUpper() == "GIOCATA_NON_CONSENTITA" || msg.Trim().ToUpper() == "ERRORE_GIOCATA" || msg.Trim().ToUpper() == "ERRORE_UPLOAD_FILE" || msg.Trim().ToUpper() == "CONCORSO_NON_INZIATO") {
                                        genericError = true;
                                    } else if (msg != null && msg.Trim().ToUpper() == "GIOCATA_NON_VINCENTE") {
                                        StartCoroutine(ShowResultGiocata(0, null));
                                    } else if (msg != null && (msg.Trim().ToUpper() == "NUMERO_MASSIMO_GIOCATE_RAGGIUNTO" || msg.Trim().ToUpper() == "CONCORSO_TERMINATO")) {
                                        if (loading != null) {
                                            loading.SetActive(false);
                                        }
                                        ShowAlert(LanguageManager.Instance.GetTextValue("ATTENZIONE"), LanguageManager.Instance.GetTextValue(msg.Trim().ToUpper()));
                                    } else {
                                        genericError = true;
                                    }
                                }
                            } else if (status.Trim().ToUpper() == "SUCCESS") {
                                // The premio node is passed on unchanged; ShowResultGiocata treats
                                // a null node as a loss.
                                JSONNode premio = j["premio"];                                
                                StartCoroutine(ShowResultGiocata(0, premio));
                            } else {
                                genericError = true;
                            }
                        }
                    }
                }
                // Hides the loading overlay and shows the localized generic server error.
                if (genericError) {
                    if (loading != null) {
                        loading.SetActive(false);
                    }
                    ShowAlert(LanguageManager.Instance.GetTextValue("ERRORE"), LanguageManager.Instance.GetTextValue("ERRORE_GENERICO_SERVER"));
                }
            }
        }
    }

    /// <summary>
    /// Called with 0 seconds from SendGiocata. A null premio shows nonHaiVintoPanel. Otherwise
    /// haiVintoPanel is shown, scrolled to the top, and the prize is appended to the stored list.
    /// </summary>
    IEnumerator ShowResultGiocata(float seconds, JSONNode premio) {
        yield return new WaitForSeconds(seconds);
        if (loading != null) {
            loading.SetActive(false);
        }
        if (premio == null) {
            if (nonHaiVintoPanel != null) {
                nonHaiVintoPanel.SetActive(true);
            }
        } else {
            if (haiVintoPanel != null) {
                RectTransform rt = haiVintoPanel.transform.Find("ScrollRect").Find("Content").gameObject.GetComponent<RectTransform>();
                Vector2 pos = rt.anchoredPosition;
                pos.y = 0;
                rt.anchoredPosition = pos;                
                haiVintoPanel.SetActive(true);
                // An empty store starts as an empty premi array, so the append below has a target.
                if (DataModel.PREMI_VINTI == null || DataModel.PREMI_VINTI.Trim() == string.Empty) {
                    DataModel.PREMI_VINTI = "{\"premi\":[]}";
                }
                // Example: a stored {"premi":[A]} plus prize B becomes {"premi":[A,B]}, which is
                // written back to DataModel and PlayerPrefs.
                JSONNode premi = JSON.Parse(DataModel.PREMI_VINTI);
                if (premi != null) {
                    JSONArray arrPremi = premi["premi"].AsArray;
                    if (arrPremi != null) {
                        arrPremi.Add(premio);
                    }
                }
                DataModel.PREMI_VINTI = premi.ToString();
                PlayerPrefs.SetString(DataModel.LOCAL_PREMI, DataModel.PREMI_VINTI);
                // Keeps the menu item in line with what Start will decide on the next launch.
                if (premiVintiMenuItem != null) {
                    premiVintiMenuItem.SetActive(true);
                }
            }
        }
        // Main view content is hidden after both outcomes; OnBackToHome reactivates it.
        if (mainView != null) {
            Transform content = mainView.transform.Find("Content");
            if (content != null) {
                content.gameObject.SetActive(false);
            }
        }        
        // From now on OnSendPhotoToCompetition skips the form. The flag is cleared here, after a
        // result, not when the registration is saved.
        DataModel.FIRST_TIME_SHOW_FORM = false;
    }

    /// <summary>
    /// Freezes or unfreezes the ScrollRects of pages 1, 3 and 4 around page slides. When disabling,
    /// StopMovement first drops any remaining scroll velocity, so leftover inertia does not carry
    /// on when the rect is enabled again.
    /// </summary>
    void SetEnableScrollableSections(bool value) {
        if (concorsoPage1 != null) {
            ScrollRect scrollRectSection1 = concorsoPage1.transform.Find("Page 1 ScrollRect").gameObject.GetComponent<ScrollRect>();
            if (scrollRectSection1 != null) {
                if (!value) {
                    scrollRectSection1.StopMovement();
                }
                scrollRectSection1.enabled = value;
            }
        }
        if (concorsoPage3 != null) {
            ScrollRect scrollRectSection3 = concorsoPage3.transform.Find("Page 3 ScrollRect").gameObject.GetComponent<ScrollRect>();
            if (scrollRectSection3 != null) {
                if (!value) {
                    scrollRectSection3.StopMovement();
                }
                scrollRectSection3.enabled = value;
            }
        }
        if (concorsoPage4 != null) {
            ScrollRect scrollRectSection4 = concorsoPage4.transform.Find("Page 4 ScrollRect").gameObject.GetComponent<ScrollRect>();
            if (scrollRectSection4 != null) {
                if (!value) {
                    scrollRectSection4.StopMovement();
                }
                scrollRectSection4.enabled = value;
            }
        }
    }

    /// <summary>
    /// Update callback for the -width to 0 tween. Page 1 sits at value; an active page 2 moves
    /// right by 0.8 times (value + width) and fades to |value/width|. Example with width 1080 and
    /// value -540: page 1 left is -540, page 2 left is 432 with alpha 0.5; at value 0 page 2 is at
    /// 864 with alpha 0.
    /// </summary>
    void BackConcorsoSectionAnimation(float value) {
        if (concorsoPage1 != null && concorsoPage2 != null) {
            RectTransform rt = concorsoPage1.GetComponent<RectTransform>();
            if (rt != null) {
                Utility.SetLeft(rt, value);
                Utility.SetRight(rt, -value);
            }
            if (concorsoPage2 != null && concorsoPage2.activeSelf) {
                RectTransform rtPage2 = concorsoPage2.GetComponent<RectTransform>();
                if (rtPage2 != null) {
                    float newValue = (value + _viewportWidth) * 0.8f;
                    Utility.SetLeft(rtPage2, newValue);
                    Utility.SetRight(rtPage2, -newValue);
                    concorsoPage2.GetComponent<CanvasGroup>().alpha = Mathf.Abs(value / _viewportWidth);
                }
            }
        }
    }

    /// <summary>
    /// Hides page 2 and drops its photo sprite, then re-enables scrolling. The animation lock is
    /// not released here; ShowBackButtonOnBackConcorsoSectionAnimation does that.
    /// </summary>
    void BackConcorsoSectionAnimationComplete() {
        if (concorsoPage2 != null && concorsoPage2.activeSelf) {
            concorsoPage2.SetActive(false);
            GameObject goPhoto = concorsoPage2.transform.Find("Photo").gameObject;
            if (goPhoto != null) {
                Image photo = goPhoto.GetComponent<Image>();
                if (photo != null) {
                    photo.sprite = null;
                }
            }
        }
        SetEnableScrollableSections(true);
    }

    /// <summary>
    /// Update callback shared by several 0 to 1 tweens: it sets the title alpha to the value and
    /// activates the title if it was hidden.
    /// </summary>
    void ShowSectionTitleOnBackConcorsoSectionAnimation(float value) {
        if (sectionTitle != null) {
            if (_sectionTitleText == null) {
                _sectionTitleText = sectionTitle.GetComponent<Text>();
            }
            Color col = _sectionTitleText.color;
            col.a = value;
            _sectionTitleText.color = col;
            if (!sectionTitle.gameObject.activeSelf) {
                sectionTitle.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Update callback for the back-button fade from 0 to 1. Besides setting the alpha, it clears
    /// IS_OPEN_ANIMATION_IN_PROGRESS on every call, which is what ends the lock in BackToConcorso.
    /// In the form and photo-to-center paths, the completion callback also clears it.
    /// </summary>
    void ShowBackButtonOnBackConcorsoSectionAnimation(float value) {
        if (backButton != null) {
            if (_backButtonImage == null) {
                _backButtonImage = backButton.transform.Find("Icon").gameObject.GetComponent<Image>();
            }
            Color col = _backButtonImage.color;
            col.a = value;
            _backButtonImage.color = col;
            if (!backButton.gameObject.activeSelf) {
                backButton.gameObject.SetActive(true);
            }
        }
        DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
    }

    /// <summary>
    /// Resets the form and slides page 3 in from the right over page 2. The page is deactivated
    /// while its inputs are emptied and its toggles turned off, then placed one width to the right
    /// with its content scrolled to the top before it is shown.
    /// </summary>
    void OpenFormSection() {
        if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED) {
            return;
        }
        if (concorsoPage3 != null) {
            DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
            concorsoPage3.SetActive(false);
            GameObject goContent = concorsoPage3.transform.Find("Page 3 ScrollRect").Find("Content").gameObject;
            if (goContent != null) {
                GameObject goInputNome = goContent.transform.Find("Input Nome").gameObject;
                if (goInputNome != null) {
                    InputField inpNome = goInputNome.GetComponent<InputField>();
                    if (inpNome != null) {
                        inpNome.text = string.Empty;
                    }
                }
                GameObject goInputCognome = goContent.transform.Find("Input Cognome").gameObject;
                if (goInputCognome != null) {
                    InputField inpCognome = goInputCognome.GetComponent<InputField>();
                    if (inpCognome != null) {
                        inpCognome.text = string.Empty;
                    }
                }
                GameObject goInputCapNazione = goContent.transform.Find("Input CAP_Nazione").gameObject;
                if (goInputCapNazione != null) {
                    InputField inpCapNazione = goInputCapNazione.GetComponent<InputField>();
                    if (inpCapNazione != null) {
                        inpCapNazione.text = string.Empty;
                    }
                }
                GameObject goSesso = goContent.transform.Find("Sesso").gameObject;
                if (goSesso != null) {
                    GameObject goToggleMaschio = goSesso.transform.Find("Toggle Maschio").gameObject;
                    if (goToggleMaschio != null) {
                        Toggle tgMaschio = goToggleMaschio.GetComponent<Toggle>();
                        if (tgMaschio != null) {
                            tgMaschio.isOn = false;
                        }
                    }
                    GameObject goToggleFemmina = goSesso.transform.Find("Toggle Femmina").gameObject;
                    if (goToggleFemmina != null) {
                        Toggle tgFemmina = goToggleFemmina.GetComponent<Toggle>();
                        if (tgFemmina != null) {
                            tgFemmina.isOn = false;
                        }
                    }
                }
                GameObject goInputEmail = goContent.transform.Find("Input Email").gameObject;
                if (goInputEmail != null) {
                    InputField inpEmail = goInputEmail.GetComponent<InputField>();
                    if (inpEmail != null) {
                        inpEmail.text = string.Empty;
                    }
                }
                GameObject goInputCellulare = goContent.transform.Find("Input Cellulare").gameObject;
                if (goInputCellulare != null) {
                    InputField inpCellulare = goInputCellulare.GetComponent<InputField>();
                    if (inpCellulare != null) {
                        inpCellulare.text = string.Empty;
                    }
                }
            }
            // Scrolling is frozen before the slide and re-enabled in
            // OpenFormSectionAnimationComplete.
            SetEnableScrollableSections(false);
            RectTransform rt = concorsoPage3.GetComponent<RectTransform>();
            // Starts one width to the right; for example, with width 1080 its left is 1080 and its
            // right is -1080.
            Utility.SetLeft(rt, _viewportWidth);
            Utility.SetRight(rt, -_viewportWidth);
            if (goContent != null) {
                RectTransform rtc = goContent.GetComponent<RectTransform>();
                Vector2 pos = rtc.anchoredPosition;
                pos.y = 0;
                rtc.anchoredPosition = pos;
            }
            concorsoPage3.GetComponent<CanvasGroup>().alpha = 1;
            concorsoPage3.SetActive(true);
            // Value runs from 0 to -width over 0.6 s and drives OpenFormSectionAnimation.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", "OpenFormSectionAnimation", "oncomplete", "OpenFormSectionAnimationComplete"));
            if (_sectionTitleText == null) {
                _sectionTitleText = sectionTitle.GetComponent<Text>();
            }
            // The title text changes to TITOLO_FORM and then fades in after 0.6 s, followed by the
            // back button after 1 s.
            _sectionTitleText.text = LanguageManager.Instance.GetTextValue("TITOLO_FORM");
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6f, "delay", 0.6f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnBackConcorsoSectionAnimation"));
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6f, "delay", 1f, "easetype", "easeoutquad", "onupdate", "ShowBackButtonOnBackConcorsoSectionAnimation"));
        }
    }

    /// <summary>
    /// Page 2 moves left by 0.8 times value and fades out, while page 3 sits at value + width and
    /// reaches 0. Example with width 1080 and value -540: page 2 left is -432 with alpha 0.5, and
    /// page 3 left is 540.
    /// </summary>
    void OpenFormSectionAnimation(float value) {
        if (concorsoPage2 != null && concorsoPage3 != null) {
            RectTransform rt = concorsoPage2.GetComponent<RectTransform>();
            if (rt != null) {
                float newValue = value * 0.8f;
                Utility.SetLeft(rt, newValue);
                Utility.SetRight(rt, -newValue);
                concorsoPage2.GetComponent<CanvasGroup>().alpha = 1 - Mathf.Abs(value / _viewportWidth);
            }
            RectTransform rtPage3 = concorsoPage3.GetComponent<RectTransform>();
            if (rtPage3 != null) {
                float newValue = value + _viewportWidth;
                Utility.SetLeft(rtPage3, newValue);
                Utility.SetRight(rtPage3, -newValue);
            }
        }
    }

    /// <summary>
    /// Parks page 2 a full width to the left and deactivates it, then restores scrolling and
    /// releases the animation lock.
    /// </summary>
    void OpenFormSectionAnimationComplete() {
        if (concorsoPage2 != null) {
            RectTransform rt = concorsoPage2.GetComponent<RectTransform>();
            if (rt != null) {
                Utility.SetLeft(rt, -_viewportWidth);
                Utility.SetRight(rt, _viewportWidth);
            }
            concorsoPage2.SetActive(false);
        }
        SetEnableScrollableSections(true);
        DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
    }

    /// <summary>
    /// Slides page 4 in from the right. animateFromForm picks the outgoing page: page 3 after
    /// registration, page 2 when the form is skipped. Every center toggle is turned off first, so
    /// OnSendPhoto needs a fresh choice each time.
    /// </summary>
    void OpenShoppingCenterListSection(bool animateFromForm) {
        if (DataModel.IS_OPEN_ANIMATION_IN_PROGRESS || (menu != null && menu.IsAnimating()) || !DataModel.INTRO_ENDED) {
            return;
        }
        if (concorsoPage4 != null) {
            DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = true;
            concorsoPage4.SetActive(false);
            SetEnableScrollableSections(false);
            GameObject goContent = concorsoPage4.transform.Find("Page 4 ScrollRect").Find("Content").gameObject;
            if (goContent != null) {
                Transform centri = goContent.transform.Find("Centri");
                if (centri != null) {
                    foreach (Transform item in centri) {
                        Toggle tgCentro = item.GetComponent<Toggle>();
                        if (tgCentro != null) {
                            tgCentro.isOn = false;
                        }
                    }
                }
            }
            RectTransform rt = concorsoPage4.GetComponent<RectTransform>();
            Utility.SetLeft(rt, _viewportWidth);
            Utility.SetRight(rt, -_viewportWidth);
            if (goContent != null) {
                RectTransform rtc = goContent.GetComponent<RectTransform>();
                Vector2 pos = rtc.anchoredPosition;
                pos.y = 0;
                rtc.anchoredPosition = pos;
            }
            concorsoPage4.GetComponent<CanvasGroup>().alpha = 1;
            concorsoPage4.SetActive(true);
            // The update and completion callbacks are picked by name from the flag; both paths
            // tween from 0 to -width over 0.6 s.
            iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", -_viewportWidth, "time", 0.6f, "easetype", "easeoutquad", "onupdate", animateFromForm ? "OpenShoppingCenterSectionFromFormAnimation" : "OpenShoppingCenterSectionFromPhotoAnimation", "oncomplete", animateFromForm ? "OpenShoppingCenterSectionAnimationFromFormComplete" : "OpenShoppingCenterSectionAnimationFromPhotoComplete"));
            if (animateFromForm) {
                // From the form, the title is swapped. First, 0 to 100 over 0.3 s slides it left
                // and fades it out, and its completion hides it and sets the new text. Then 100 to
                // 0, starting after 0.4 s, slides it back from the right and fades it in. The
                // delay is longer than the hide, so the new text is in place before it shows.
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 100f, "time", 0.3f, "easetype", "easeoutquad", "onupdate", "HideTitleOnOpenShoppingCenterSectionAnimation", "oncomplete", "HideTitleOnOpenShoppingCenterSectionAnimationComplete"));
                iTween.ValueTo(gameObject, iTween.Hash("from", 100f, "to", 0, "time", 0.4f, "delay", 0.4f, "easetype", "easeoutquad", "onupdate", "ShowShoppingCenterSectionTitleOnOpenShoppingCenterSectionAnimation"));
            } else {
                // From the photo page, the title text is set at once and faded in, and the back
                // button fades in after 1 s.
                if (_sectionTitleText == null) {
                    _sectionTitleText = sectionTitle.GetComponent<Text>();
                }
                _sectionTitleText.text = LanguageManager.Instance.GetTextValue("TITOLO_SCELTA_CENTRO");
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6f, "delay", 0.6f, "easetype", "easeoutquad", "onupdate", "ShowSectionTitleOnBackConcorsoSectionAnimation"));
                iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 0.6f, "delay", 1f, "easetype", "easeoutquad", "onupdate", "ShowBackButtonOnBackConcorsoSectionAnimation"));
            }
        }
    }

    /// <summary>
    /// Same motion as OpenFormSectionAnimation, with page 3 leaving at 0.8 times value and fading
    /// while page 4 arrives at value + width.
    /// </summary>
    void OpenShoppingCenterSectionFromFormAnimation(float value) {
        if (concorsoPage3 != null && concorsoPage4 != null) {
            RectTransform rt = concorsoPage3.GetComponent<RectTransform>();
            if (rt != null) {
                float newValue = value * 0.8f;
                Utility.SetLeft(rt, newValue);
                Utility.SetRight(rt, -newValue);
                concorsoPage3.GetComponent<CanvasGroup>().alpha = 1 - Mathf.Abs(value / _viewportWidth);
            }
            RectTransform rtPage4 = concorsoPage4.GetComponent<RectTransform>();
            if (rtPage4 != null) {
                float newValue = value + _viewportWidth;
                Utility.SetLeft(rtPage4, newValue);
                Utility.SetRight(rtPage4, -newValue);
            }
        }
    }

    /// <summary>
    /// Parks page 3 one width to the left, hides it, restores scrolling and releases the animation
    /// lock.
    /// </summary>
    void OpenShoppingCenterSectionAnimationFromFormComplete() {
        if (concorsoPage3 != null) {
            RectTransform rt = concorsoPage3.GetComponent<RectTransform>();
            if (rt != null) {
                Utility.SetLeft(rt, -_viewportWidth);
                Utility.SetRight(rt, _viewportWidth);
            }
            concorsoPage3.SetActive(false);
        }
        SetEnableScrollableSections(true);
        DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
    }

    /// <summary>
    /// Page 2 leaves at 0.8 times value and fades by |value/width|, while page 4 arrives at value +
    /// width.
    /// </summary>
    void OpenShoppingCenterSectionFromPhotoAnimation(float value) {
        if (concorsoPage2 != null && concorsoPage4 != null) {
            RectTransform rt = concorsoPage2.GetComponent<RectTransform>();
            if (rt != null) {
                float newValue = value * 0.8f;
                Utility.SetLeft(rt, newValue);
                Utility.SetRight(rt, -newValue);
                concorsoPage2.GetComponent<CanvasGroup>().alpha = 1 - Mathf.Abs(value / _viewportWidth);
            }
            RectTransform rtPage4 = concorsoPage4.GetComponent<RectTransform>();
            if (rtPage4 != null) {
                float newValue = value + _viewportWidth;
                Utility.SetLeft(rtPage4, newValue);
                Utility.SetRight(rtPage4, -newValue);
            }
        }
    }

    /// <summary>
    /// Parks page 2 one width to the left, hides it, restores scrolling and releases the animation
    /// lock.
    /// </summary>
    void OpenShoppingCenterSectionAnimationFromPhotoComplete() {
        if (concorsoPage2 != null) {
            RectTransform rt = concorsoPage2.GetComponent<RectTransform>();
            if (rt != null) {
                Utility.SetLeft(rt, -_viewportWidth);
                Utility.SetRight(rt, _viewportWidth);
            }
            concorsoPage2.SetActive(false);
        }
        SetEnableScrollableSections(true);
        DataModel.IS_OPEN_ANIMATION_IN_PROGRESS = false;
    }

    /// <summary>
    /// Value runs from 0 to 100, with x = -2 × value and alpha = (100 - value) / 100. At 50 the
    /// title is at x -100 with alpha 0.5; at 100 it is at x -200 and fully transparent.
    /// </summary>
    void HideTitleOnOpenShoppingCenterSectionAnimation(float value) {
        if (sectionTitle != null) {
            RectTransform rt = sectionTitle.GetComponent<RectTransform>();
            Vector2 anchoredPosition = rt.anchoredPosition;
            anchoredPosition.x = -value * 2;
            rt.anchoredPosition = anchoredPosition;
            if (_sectionTitleText == null) {
                _sectionTitleText = sectionTitle.GetComponent<Text>();
            }
            Color col = _sectionTitleText.color;
            col.a = (100 - value) / 100;
            _sectionTitleText.color = col;
        }
    }

    /// <summary>
    /// Hides the title and changes its text while it is invisible, before the show tween starts.
    /// </summary>
    void HideTitleOnOpenShoppingCenterSectionAnimationComplete() {
        if (sectionTitle != null) {
            sectionTitle.SetActive(false);
            if (_sectionTitleText == null) {
                _sectionTitleText = sectionTitle.GetComponent<Text>();
            }
            _sectionTitleText.text = LanguageManager.Instance.GetTextValue("TITOLO_SCELTA_CENTRO");            
        }
    }

    /// <summary>
    /// Value runs from 100 to 0, with x = 2 × value, so the title comes in from x 200 to 0 while
    /// alpha rises from 0 to 1. It is activated again on the first update.
    /// </summary>
    void ShowShoppingCenterSectionTitleOnOpenShoppingCenterSectionAnimation(float value) {
        if (sectionTitle != null) {
            RectTransform rt = sectionTitle.GetComponent<RectTransform>();
            Vector2 anchoredPosition = rt.anchoredPosition;
            anchoredPosition.x = value * 2;
            rt.anchoredPosition = anchoredPosition;
            if (_sectionTitleText == null) {
                _sectionTitleText = sectionTitle.GetComponent<Text>();
            }
            Color col = _sectionTitleText.color;
            col.a = (100 - value) / 100;
            _sectionTitleText.color = col;
            if (!sectionTitle.gameObject.activeSelf) {
                sectionTitle.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Opens the Italian rules page when the loaded language code is exactly "it", otherwise the
    /// English one.
    /// </summary>
    public void OnOpenRegolamento() {
        if (LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "it") {
            Application.OpenURL(DataModel.URL_REGOLAMENTO_IT);
        } else {
            Application.OpenURL(DataModel.URL_REGOLAMENTO_EN);
        }
    }

    /// <summary>
    /// Same as choosing the entry named "test".
    /// </summary>
    public void OnTestMonumentoScelto() {
        OnMonumentoScelto("test");
    }

    /// <summary>
    /// Switches the AR view from the MONUMENTI_PICCOLI set to the MONUMENTI_GRANDI set and from
    /// Step 1 to Step 2, recording the chosen name in NOME_MONUMENTO_ATTIVO.
    /// </summary>
    public void OnMonumentoScelto(string nome) {
		DataModel.SHOW_MONUMENTI_PICCOLI = false;
		if (DataModel.MONUMENTI_PICCOLI != null) {
			DataModel.MONUMENTI_PICCOLI.SetActive (false);
		}
		if (lightMonumentiPiccoli != null) {
			lightMonumentiPiccoli.SetActive(false);
		}
		if (DataModel.MONUMENTI_GRANDI != null) {
			DataModel.MONUMENTI_GRANDI.SetActive (true);
		}
		DataModel.NOME_MONUMENTO_ATTIVO = nome;
		if (UIARContainer != null) {
			UIARContainer.transform.Find ("Step 1").gameObject.SetActive (false);
			GameObject goStep2 = UIARContainer.transform.Find ("Step 2").gameObject;
			if (DataModel.MONUMENTI_GRANDI != null) {
				// Only the direct child whose name equals nome, plus the child named "Luci", stay
				// active, and every other child is hidden. A name with no matching child leaves
				// only "Luci" on.
				foreach (Transform item in DataModel.MONUMENTI_GRANDI.transform) {
					if (item.name == nome) {
						item.gameObject.SetActive (true);
					} else if (item.name == "Luci") {
						item.gameObject.SetActive (true);
					} else {
						item.gameObject.SetActive (false);
					}
				}
			}
			goStep2.SetActive (true);
		}
	}

	/// <summary>
	/// Reverses OnMonumentoScelto: the small set and its light come back on, the large set goes
	/// off, no name is active, and Step 1 is shown again.
	/// </summary>
	public void OnBackListaMonumenti() {
		DataModel.SHOW_MONUMENTI_PICCOLI = true;
		if (DataModel.MONUMENTI_PICCOLI != null) {
			DataModel.MONUMENTI_PICCOLI.SetActive (true);
		}
		if (lightMonumentiPiccoli != null) {
			lightMonumentiPiccoli.SetActive (true);
		}
		if (DataModel.MONUMENTI_GRANDI != null) {
			DataModel.MONUMENTI_GRANDI.SetActive (false);
		}
		DataModel.NOME_MONUMENTO_ATTIVO = string.Empty;
		if (UIARContainer != null) {
			UIARContainer.transform.Find ("Step 1").gameObject.SetActive (true);
			UIARContainer.transform.Find ("Step 2").gameObject.SetActive (false);
		}
	}

    /// <summary>
    /// Returns from the result panels to the home screen. The parent of page 1 is hidden, and the
    /// Home panel, logo and hamburger icon are put back at their resting position and full opacity,
    /// undoing offsets and fades that other screens may leave.
    /// </summary>
    public void OnBackToHome() {
        if (concorsoPage1 != null) {
            concorsoPage1.transform.parent.gameObject.SetActive(false);
        }
        if (mainView != null) {
            Transform content = mainView.transform.Find("Content");
            if (content != null) {
                GameObject goHome = content.Find("Home").gameObject;
                if (goHome != null) {
                    RectTransform rt = goHome.GetComponent<RectTransform>();
                    Utility.SetLeft(rt, 0);
                    Utility.SetRight(rt, 0);
                    goHome.GetComponent<CanvasGroup>().alpha = 1;
                    // The home ScrollRect is re-enabled and its object shown, in case either was
                    // left off.
                    GameObject goScrollbarHome = goHome.transform.Find("Scrollbar Home Section").gameObject;
                    if (goScrollbarHome != null) {
                        ScrollRect scrollRect = goScrollbarHome.GetComponent<ScrollRect>();
                        if (scrollRect != null) {
                            scrollRect.enabled = true;
                        }
                        goScrollbarHome.SetActive(true);
                    }
                    // Home content is scrolled back to the top.
                    GameObject goContent = goHome.transform.Find("Home ScrollRect").Find("Content").gameObject;
                    if (goContent != null) {
                        RectTransform rtc = goContent.GetComponent<RectTransform>();
                        Vector2 pos = rtc.anchoredPosition;
                        pos.y = 0;
                        rtc.anchoredPosition = pos;
                    }
                    goHome.SetActive(true);
                }
                GameObject goLogo = content.Find("Logo Apulia").gameObject;
                if (goLogo != null) {
                    RectTransform rt = goLogo.GetComponent<RectTransform>();
                    Vector2 anchoredPosition = rt.anchoredPosition;
                    anchoredPosition.x = 0;
                    rt.anchoredPosition = anchoredPosition;
                    Image logo = goLogo.GetComponent<Image>();
                    if (logo != null) {
                        Color col = logo.color;
                        col.a = 1;
                        logo.color = col;
                    }
                    goLogo.SetActive(true);
                }
                GameObject goButtonHamburger = mainView.transform.Find("Hamburger Button").gameObject;
                if (goButtonHamburger != null) {
                    GameObject goIcon = goButtonHamburger.transform.Find("Icon").gameObject;
                    if (goIcon != null) {
                        Image icon = goIcon.GetComponent<Image>();
                        if (icon != null) {
                            Color col = icon.color;
                            col.a = 1;
                            icon.color = col;
                        }
                    }
                    goButtonHamburger.SetActive(true);
                }
                // Re-shows the Content that ShowResultGiocata hid.
                content.gameObject.SetActive(true);
            }
        }
        if (menu != null) {
            menu.SetMenuPresent(true);
        }
        // The title, back button and both result panels are hidden so the home screen starts
        // without concorso overlays.
        if (sectionTitle != null) {
            sectionTitle.SetActive(false);
        }
        if (backButton != null) {
            backButton.SetActive(false);
        }
        if (nonHaiVintoPanel != null) {
            nonHaiVintoPanel.SetActive(false);
        }
        if (haiVintoPanel != null) {
            haiVintoPanel.SetActive(false);
        }
    }

}
