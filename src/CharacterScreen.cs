/*
 * Drives a character-selection screen where the player browses characters, buys locked ones
 * through an in-app store and picks an unlocked one to play. Awake finds the UI children by name
 * and wires the buttons. OnEnable subscribes to transaction updates and redraws the screen. On the
 * first enable it also requests store prices once and caches them in prices. Purchases disable
 * every button until OnTransactionUpdate gets a final state for the character being shown.
 * UpdateState is the single place that rebuilds the name, buy/use buttons, price and status from
 * the current selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class CharacterScreen : MonoBehaviour
{
	Text characterNameText;
	Button nextButton;
	Button prevButton;
	Button backButton;
	GameObject buyButton;
	GameObject useButton;
	Text priceText;
	GameObject transactionStatus;
	Text transactionStatusText;

	/// <summary>
	/// One price string per character index, or null while no price is known. The array stays null
	/// until the first OnEnable.
	/// </summary>
	string[] prices;

	void Awake ()
	{
		var buttonsRoot = transform.Find ("Buttons");
		nextButton = buttonsRoot.Find ("Next").GetComponent<Button> ();
		prevButton = buttonsRoot.Find ("Prev").GetComponent<Button> ();
		backButton = buttonsRoot.Find ("Back").GetComponent<Button> ();
		nextButton.onClick.AddListener (OnNextClicked);
		prevButton.onClick.AddListener (OnPrevClicked);
		backButton.onClick.AddListener (OnBackClicked);
		buyButton = buttonsRoot.Find ("Buy").gameObject;
		buyButton.GetComponent<Button> ().onClick.AddListener (OnBuyClicked);
		// The price label is the Buy button's first child.
		priceText = buyButton.transform.GetChild (0).GetComponent<Text> ();
		useButton = buttonsRoot.Find ("Use").gameObject;
		useButton.GetComponent<Button> ().onClick.AddListener (OnUseClicked);
		characterNameText = transform.Find("Text").GetComponent<Text>();

		var tRoot = transform.Find("TransactionStatus");
		transactionStatus = tRoot.gameObject;
		transactionStatusText = tRoot.GetChild(0).GetComponent<Text>();
	}

	void OnEnable()
	{
		// The subscription is paired with the unsubscribe in OnDisable, so repeated enables do not
		// stack handlers.
		Global.TransactionUpdateEvent += OnTransactionUpdate;

		EnableInteraction(true);
		// Runs before prices exist on the first enable, so the buy button stays hidden until the
		// store callback calls UpdateState again.
		UpdateState();

		// Prices are fetched only once; later enables reuse the cached array.
		if (prices != null) {
			return;
		}

		var count = CharacterSelection.instance.GetCharacterCount();
		prices = new string[count];

		var pids = new string[count];
		for (var i = 0; i < count; ++i){
			pids[i] = GameData.GetCharacterProductId(i);
		}

		Global.GetStoreProducts(pids, (products) => {
			for (var i = 0; i < count; ++i){
				var pid = GameData.GetCharacterProductId(i);
				// Products the store did not return keep a null price, which keeps the buy button
				// hidden for that character.
				if (products.ContainsKey(pid)){
					prices[i] = products[pid].price;
				}
			}

			UpdateState();
		});

		if (GameData.HasInAppPurchasedAnyCharacter()){
			transform.Find("PurchaseNote").gameObject.SetActive(false);
		}
	}

	void OnDisable(){
		Global.TransactionUpdateEvent -= OnTransactionUpdate;
	}

	void Update ()
	{
		// Escape counts as Back only while buttons are enabled, so it is ignored during a
		// purchase.
		if (backButton.interactable &&
			Input.GetKeyDown (KeyCode.Escape)) {
			OnBackClicked ();
		}
	}

	void EnableInteraction(bool enable)
	{
		backButton.interactable = enable;
		nextButton.interactable = enable;
		prevButton.interactable = enable;
		buyButton.GetComponent<Button>().interactable = enable;
		useButton.GetComponent<Button>().interactable = enable;
	}

	void OnBackClicked()
	{
		// Reselects the saved character, so characters browsed with Next/Prev but never used do
		// not stay selected.
		var characterIndex = GameData.GetCharacter();
		CharacterSelection.instance.SelectIndexedCharacter(characterIndex);
		HUDManager.instance.GoToScreen (HUDManager.Screen.Start);
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Select);
	}

	void OnNextClicked ()
	{
		CharacterSelection.instance.SelectNextCharacter ();
		UpdateState ();
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Click);
	}

	void OnPrevClicked ()
	{
		CharacterSelection.instance.SelectPreviousCharacter ();
		UpdateState ();
		AudioManager.instance.PlaySoundEffect (AudioManager.SoundType.UI_Click);
	}

	void OnBuyClicked()
	{
		// Ignored for unlocked characters, which show Use instead of Buy.
		var character = CharacterSelection.instance.GetCurrent();
		var unlocked = GameData.GetCharacterUnlocked(character);
		if (unlocked) {
			return;
		}

		StartTransaction(GameData.GetCharacterProductId(character));
	}

	void OnUseClicked()
	{
		var character = CharacterSelection.instance.GetCurrent();
		var unlocked = GameData.GetCharacterUnlocked(character);
		if (!unlocked) {
			return;
		}

		// The same index is stored as both character and background. The data is saved before
		// OnBackClicked, which then reselects this newly saved index.
		GameData.SetCharacter(character);
		GameData.SetBackground(character);
		GameData.Save();
		OnBackClicked();
		Analytics.SkinSelected(character);
	}

	void UpdateState()
	{
		var character = CharacterSelection.instance.GetCurrent ();
		var characterName = CharacterSelection.instance.GetCharacterName (character);
		characterNameText.text = characterName;
		var unlocked = GameData.GetCharacterUnlocked (character);
		// hasPrice guards both the array not yet existing and a missing store price.
		var hasPrice = (prices != null && prices[character] != null);
		buyButton.SetActive (!unlocked && hasPrice);
		useButton.SetActive (unlocked);
		priceText.text = hasPrice ? prices[character] : string.Empty;
		// The status line is hidden on every redraw. The deferred check below and the purchase
		// outcomes in OnTransactionUpdate turn it back on.
		transactionStatus.SetActive(false);

		// If the transaction is "Deferred" then display it as so.
		if (!unlocked && Global.IsTransactionDeferred(GameData.GetCharacterProductId(character))) {
			transactionStatusText.text = "Transaction Deferred";
			transactionStatus.SetActive(true);
			buyButton.SetActive(false);
		}
	}

	void StartTransaction(string product)
	{
		// Buttons stay disabled until OnTransactionUpdate receives a non-Purchasing state for this
		// product.
		EnableInteraction (false);
		Global.RequestProductPayment (product);
	}

	void OnTransactionUpdate(string productIdentifier, Global.SKPaymentTransactionState state)
	{
		var characterIndex = CharacterSelection.instance.GetCurrent();
		var pid = GameData.GetCharacterProductId(characterIndex);
		// Updates for any product other than the one shown now are ignored, including one bought
		// before the player browsed away. In that case buttons stay disabled until the next
		// OnEnable.
		if (productIdentifier != pid){
			return;
		}

		// Purchasing only updates the status text and leaves the buttons disabled.
		if (state == Global.SKPaymentTransactionState.Purchasing) {
			transactionStatus.SetActive(true);
			transactionStatusText.text = "Purchasing...";
			return;
		}

		EnableInteraction(true);
		// UpdateState hides the status line, so it must run before the switch re-shows it for
		// Purchased and Failed. A deferred product gets its text from UpdateState itself.
		UpdateState();

		// Handle each of the states.
		switch (state) {
			case Global.SKPaymentTransactionState.Deferred:
				break;
			case Global.SKPaymentTransactionState.Purchased:
				transactionStatus.SetActive(true);
				transactionStatusText.text = "Purchase Successful";
				transform.Find("PurchaseNote").gameObject.SetActive(false);
				break;
			case Global.SKPaymentTransactionState.Failed:
				transactionStatus.SetActive(true);
				transactionStatusText.text = "Purchase Failed";
				break;
			case Global.SKPaymentTransactionState.Canceled:
				break;
		}
	}
}
