using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace XHFrameWork
{
    /// <summary>
    /// Opens and closes the views (scene roots named by their EnumUIType) and shows the label
    /// warning, the help book and the treasure hunter's crosshair.
    /// </summary>
    public class UIManager : Singleton<UIManager>
    {
        /// <summary>
        /// What the cells of a treasure box gave, shown by the reward view.
        /// </summary>
        public class PlayerRewards
        {
            public int balls;
            public int candy;
            public int exps;
            public int extra_balls;
            public int extra_candy;
            public int extra_exps;
        }

        public TreasureHunterPart TreasureHunterPartComp;

        static readonly string[] PetCharacters = { "Brave", "Calm", "Shy", "Lively", "Gentle", "Proud", "Lazy", "Curious" };

        /// <summary>
        /// Open views, the last opened last.
        /// </summary>
        private List<BaseUI> _openUIs = new List<BaseUI>();
        private GameObject _labelWarning;
        private GameObject _crossHair;
        private HelpBook _helpBook;

        /// <summary>
        /// The topmost open view; WorldUI while none is open.
        /// </summary>
        public EnumUIType CurrentUI
        {
            get
            {
                Prune();
                return _openUIs.Count == 0 ? EnumUIType.WorldUI : _openUIs[_openUIs.Count - 1].GetUIType();
            }
        }

        /// <summary>
        /// Setting it true has every open view show the player's data again.
        /// </summary>
        public bool UpdateUserInfo
        {
            set
            {
                if (!value)
                    return;
                Prune();
                foreach (BaseUI ui in _openUIs.ToArray())
                {
                    ui.UpdateUserDataLabels();
                }
            }
        }

        /// <summary>
        /// An open view comes to the front with the parameters it was opened with; otherwise its
        /// layout is built and handed uiParams before its Start.
        /// </summary>
        public void OpenUI(EnumUIType uiType, params object[] uiParams)
        {
            BaseUI ui = Find(uiType);
            if (ui != null)
            {
                _openUIs.Remove(ui);
                _openUIs.Add(ui);
                ui.transform.SetAsLastSibling();
                return;
            }
            ui = Spawn("Prefabs/Views/" + uiType, uiType.ToString()).GetComponent<BaseUI>();
            _openUIs.Add(ui);
            ui.SetUIParams(uiParams);
        }

        public void CloseUI(EnumUIType uiType)
        {
            BaseUI ui = Find(uiType);
            if (ui == null)
                return;
            _openUIs.Remove(ui);
            GameObject.Destroy(ui.gameObject);
        }

        /// <summary>
        /// A short message that goes after 2 seconds; the default colour keeps the layout's.
        /// </summary>
        public void ShowLabelWarning(string text, Color color = default(Color))
        {
            if (_labelWarning != null)
            {
                GameObject.Destroy(_labelWarning);
            }
            _labelWarning = Spawn("Prefabs/Views/LabelWarning", "LabelWarning");
            Text label = _labelWarning.GetComponentInChildren<Text>();
            label.text = text;
            if (color != default(Color))
            {
                label.color = color;
            }
            GameObject.Destroy(_labelWarning, 2f);
        }

        public void ShowTutorial(EnumUIType uiType)
        {
            if (_helpBook == null)
            {
                _helpBook = Spawn("Prefabs/Views/HelpBook", "HelpBook").GetComponent<HelpBook>();
            }
            _helpBook.Show(uiType);
        }

        public void SetCrossHairVisible(bool visible)
        {
            if (_crossHair == null)
            {
                if (!visible)
                    return;
                _crossHair = Spawn("Prefabs/Views/CrossHair", "CrossHair");
            }
            _crossHair.SetActive(visible);
        }

        /// <summary>
        /// The crosshair swells and comes back at each punch.
        /// </summary>
        public void DoPunchAnimation()
        {
            if (_crossHair == null)
                return;
            Transform trans = _crossHair.transform;
            trans.DOKill(false);
            trans.localScale = Vector3.one;
            trans.DOScale(1.2f, 0.1f).SetLoops(2, LoopType.Yoyo);
        }

        public string GetPetCharacter(int ch)
        {
            return ch >= 0 && ch < PetCharacters.Length ? PetCharacters[ch] : "Unknown";
        }

        /// <summary>
        /// The level in the rarity's colour: green common, blue rare, purple epic.
        /// </summary>
        public static string GetPetLevelColor(int rarity, int level)
        {
            string color = rarity == 1 ? "#13CB00FF" : (rarity == 2 ? "#0078FFFF" : (rarity == 3 ? "#9C00FFFF" : "#FFFFFFFF"));
            return "<color=" + color + ">LV " + level.ToString() + "</color>";
        }

        BaseUI Find(EnumUIType uiType)
        {
            Prune();
            return _openUIs.Find(ui => ui.GetUIType() == uiType);
        }

        /// <summary>
        /// Views destroyed with their scene compare equal to null and are dropped.
        /// </summary>
        void Prune()
        {
            _openUIs.RemoveAll(ui => ui == null);
        }

        static GameObject Spawn(string path, string name)
        {
            GameObject go = GameObject.Instantiate(Resources.Load<GameObject>(path));
            go.name = name;
            return go;
        }
    }
}
