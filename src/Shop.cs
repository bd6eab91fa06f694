/*
 * Runs the character and pack shop against a PlayFab inventory, storing the chosen skin in
 * ObscuredPrefs under CharacterNumber. NextCharacter and PreviousCharacter step through
 * characters. ChangeCharacter then swaps the shown model and sets the button to Select, Selected
 * or a price. While the shop is enabled, each PlayFabLogin.OnChanged triggers OnUpdateInventory,
 * which refreshes the pack rows and the current character. Purchases go through
 * PlayFabLogin.TryPurchase.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class Shop : MonoBehaviour
{
    /// <summary>
    /// One entry per character. number_skin is the value saved as CharacterNumber when the
    /// character is selected, and ItemId is matched against the inventory.
    /// </summary>
    [Serializable]
    public class CharacterShopSetup
    {
        public string name;
        public string ItemId;
        public CharacterType character_type;
        public int number_skin;
        public GameObject model;
        public int price;
    }

    #region CHARACTER TYPE
    /// <summary>
    /// Free characters can be selected without an inventory check. Buy characters need their ItemId
    /// in the inventory.
    /// </summary>
    public enum CharacterType
    {
        Free,
        Buy
    }
    #endregion

    /// <summary>
    /// One entry per pack, each with its own button text, price panel and price label.
    /// </summary>
    [Serializable]
    public class PacksShopSetup
    {
        public string ItemId;
        public int number_pack;
        public int price;
        public Button buy_select_buttons;
        public Text buy_select_text;
        public GameObject price_panel;
        public Text price_text;
    }

    public CharacterShopSetup[] characters;
    public PacksShopSetup[] packs;
    public Button buy_select_buttons_character;
    public Text buy_select_text_character;
    public GameObject price_panel_character;
    public Text price_text_character;
    public GameObject root_character;
    public List<string> characters_data;
    
    /// <summary>
    /// Indexes the character shown now. previous_character_number lets ChangeCharacter hide the
    /// model shown before it, starting from index 0.
    /// </summary>
    private int character_number;
    private int previous_character_number;
    private PlayFabLogin play_fab_login;
    
    #region MONOBEHAVIOUR METHODS
    void Awake()
    {
        play_fab_login = GetComponent<PlayFabLogin>();

        // Creates the key on first launch with skin 0.
        if (!ObscuredPrefs.HasKey("CharacterNumber"))
        {
            ObscuredPrefs.SetInt("CharacterNumber", 0);
        }
    }

    // Subscribed on each enable, as OnDisable unsubscribes.
    void OnEnable()
    {
        PlayFabLogin.OnChanged += OnUpdateInventory;
    }
    #endregion

    /// <summary>
    /// Packs are refreshed first. Free characters need no inventory state, so the character part
    /// returns early for them.
    /// </summary>
    private void OnUpdateInventory()
    {
        UpdatePacks();
        #region CHARACTER TYPE COMPARER
        if (characters[character_number].character_type == CharacterType.Free)
        {
            return;
        }
        if (play_fab_login.inventory_items.Contains(characters[character_number].ItemId))//Если куплен
        {
            // Matches the stored skin number, not the array index, against number_skin.
            buy_select_text_character.text = Localization.Instance.GetWord(ObscuredPrefs.GetInt("CharacterNumber") == characters[character_number].number_skin ? "Selected" : "Select");
            // The price panel gives way to the text only while the panel is showing, which is when
            // an item has just become owned.
            if (price_panel_character.activeSelf)
            {
                price_panel_character.SetActive(false);
                buy_select_text_character.gameObject.SetActive(true);
            }

        }
        else//Если не куплен
        {
            buy_select_text_character.gameObject.SetActive(false);
            price_panel_character.SetActive(true);
            price_text_character.text = characters[character_number].price.ToString();
        }
        #endregion
    }

    void UpdatePacks()
    {
        Debug.Log("Обновления инвенторя");
        #region PACK
        for (int i = 0; i < packs.Length; i++)
        {
            if (play_fab_login.inventory_items.Contains(packs[i].ItemId))//Если куплен
            {
                // The key uses the array index: an owned packs[2] sets Pack2 to true. An unowned
                // pack leaves its key as it was.
                ObscuredPrefs.SetBool("Pack" + i, true);
                packs[i].buy_select_text.text = Localization.Instance.GetWord("Purchased");
                if (packs[i].price_panel.activeSelf)
                {
                    packs[i].price_panel.SetActive(false);
                    packs[i].buy_select_text.gameObject.SetActive(true);
                }

            }
            else//Если не куплен
            {
                packs[i].buy_select_text.gameObject.SetActive(false);
                packs[i].price_panel.SetActive(true);
                packs[i].price_text.text = packs[i].price.ToString();
            }
        }
        #endregion
    }

    public void ActiveCharacterShop(bool active)
    {
        root_character.SetActive(active);
    }
    #region CHARACTER SELECT
    public void NextCharacter()
    {
        previous_character_number = character_number;
        // The index stops at the ends instead of wrapping. At the last index nothing changes, and
        // ChangeCharacter is not called.
        if (character_number < characters.Length - 1)
        {
            character_number++;
        }
        else
        {
            return;
        }

        ChangeCharacter();
    }

    public void PreviousCharacter()
    {
        previous_character_number = character_number;
        if (character_number > 0)
        {
            character_number--;
        }
        else
        {
            return;
        }
        ChangeCharacter();
    }

    private void ChangeCharacter()
    {
        // Hides the old model before showing the new one. One-step moves always make the two
        // indexes differ.
        characters[previous_character_number].model.SetActive(false);
        characters[character_number].model.SetActive(true);
        #region CHARACTER TYPE COMPARER
        if (characters[character_number].character_type == CharacterType.Free)
        {//Если бесплатный
            // Free characters show only Selected or Select, with the price panel hidden.
            if (ObscuredPrefs.GetInt("CharacterNumber") == characters[character_number].number_skin)
            {//Если выбран
                buy_select_text_character.text = Localization.Instance.GetWord("Selected");
            }
            else
            {//Если не выбран
                buy_select_text_character.text = Localization.Instance.GetWord("Select");
            }

            if (price_panel_character.activeSelf)
            {
                price_panel_character.SetActive(false);
                buy_select_text_character.gameObject.SetActive(true);
            }
            return;
        }
        else
        {//Если платный
            // A paid skin that is currently selected shows Selected without the inventory being
            // consulted.
            if (ObscuredPrefs.GetInt("CharacterNumber") == characters[character_number].number_skin)
            {//Если выбран
                buy_select_text_character.text = Localization.Instance.GetWord("Selected");
                if (price_panel_character.activeSelf)
                {
                    price_panel_character.SetActive(false);
                    buy_select_text_character.gameObject.SetActive(true);
                }
                return;
            }
            if (play_fab_login.inventory_items.Contains(characters[character_number].ItemId))//Если куплен
            {
                buy_select_text_character.text = Localization.Instance.GetWord("Select");
                if (price_panel_character.activeSelf)
                {
                    price_panel_character.SetActive(false);
                    buy_select_text_character.gameObject.SetActive(true);
                }

            }
            else//Если не куплен
            {
                buy_select_text_character.gameObject.SetActive(false);
                price_panel_character.SetActive(true);
                price_text_character.text = characters[character_number].price.ToString();
            }
        }
        #endregion
    }

    private void CharacterDance()
    {
        characters[character_number].model.GetComponent<Animator>().SetTrigger("Dance" + UnityEngine.Random.Range(1, 3));
    }

    #endregion

    #region SELECT BUTTONS
    public void BuyOrSelectCharacter()
    {
        // Free or owned characters are selected by storing number_skin. Otherwise "GO", the price,
        // the ItemId and "Characters" go to TryPurchase.
        if (characters[character_number].character_type == CharacterType.Free || play_fab_login.inventory_items.Contains(characters[character_number].ItemId))
        {
            ObscuredPrefs.SetInt("CharacterNumber", characters[character_number].number_skin);
            buy_select_text_character.text = Localization.Instance.GetWord("Selected");
        }
        else if (!play_fab_login.inventory_items.Contains(characters[character_number].ItemId))
        {
            play_fab_login.TryPurchase("GO", characters[character_number].price, characters[character_number].ItemId, "Characters");
        }
    }

    public void BuyPack(int number)
    {
        // An owned pack returns early, so no second purchase is attempted.
        if (play_fab_login.inventory_items.Contains(packs[number].ItemId))
        {//Если куплен
            return;
        }
        play_fab_login.TryPurchase("GO", packs[number].price, packs[number].ItemId, "Packs");
    }

    private void SaveCharacterData()
    {
        PlayerPrefs.SetString("CharactersDataTest", string.Join(",", characters_data.ToArray()));
    }

    private void GetCharacterDate()
    {
        string[] strlistCharacters = PlayerPrefs.GetString("CharactersDataTest").Split(',');
        characters_data = new List<string>(strlistCharacters);
    }

    /// <summary>
    /// Pairs with OnEnable, so a disabled shop gets no callbacks and handlers do not pile up on the
    /// static event.
    /// </summary>
    private void OnDisable()
    {
        PlayFabLogin.OnChanged -= OnUpdateInventory;
    }
    #endregion
}
