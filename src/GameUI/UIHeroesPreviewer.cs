/*
 * Runs a three-hero class carousel: each hero sits under one of heroPositions, and the name and
 * description labels follow the selected index. NextHero and PrevHero fire the animator's "Next"
 * or "Prev" trigger, advance the index with wrap-around and set isSpinning, which blocks further
 * input until SelectHero clears it. Only the selected hero has its CharacterRotater enabled, and
 * SelectHero re-enables it.
 */
namespace GameUI
{
    using UnityEngine;
    using System.Collections.Generic;
    using UnityEngine.UI;

    public class UIHeroesPreviewer : MonoBehaviour
    {
        /// <summary>
        /// Sizes the name and description arrays. GetPlayableClasses and heroPositions must each
        /// provide at least this many entries.
        /// </summary>
        private const int CLASS_COUNT = 3;

        private static UIHeroesPreviewer instance;

        [SerializeField]
        private Animator anim;
        [SerializeField]
        private Transform[] heroPositions;
        [SerializeField]
        private Text characterName;
        [SerializeField]
        private Text characterDesc;
        private int currentSelectedHero;
        private List<GameObject> go;
        private bool isSpinning;
        private string[] classNames = new string[CLASS_COUNT];
        private string[] classDecs = new string[CLASS_COUNT];

        public static UIHeroesPreviewer Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<UIHeroesPreviewer>();
                }
                return instance;
            }
        }

        void Start() {
            anim = GetComponent<Animator>();
            go = new List<GameObject>();
            LoadHeros();
        }

        /// <summary>
        /// Caches each class's name and description and the CharacterRotater object under position
        /// i. It then selects hero 0 and disables the rotaters of heroes 1 and 2.
        /// </summary>
        public void LoadHeros()
        {
            go.Clear();

            for (int i = 0; i < CLASS_COUNT; i++)
            {
                CharacterData data = DatabaseContainer.Instance.ClassDB.GetPlayableClasses()[i];
                classNames[i] = data.className;
                classDecs[i] = data.ClassDescription;
                go.Add(heroPositions[i].GetComponentInChildren<CharacterRotater>().gameObject);
            }

            currentSelectedHero = 0;
            characterName.text = classNames[currentSelectedHero];
            characterDesc.text = classDecs[currentSelectedHero];
            go[1].GetComponent<CharacterRotater>().enabled = false;
            go[2].GetComponent<CharacterRotater>().enabled = false;
        }

        public void NextHero()
        {
            // Input is ignored while a spin is in progress.
            if (isSpinning) { return; }
            isSpinning = true;
            go[currentSelectedHero].GetComponent<CharacterRotater>().enabled = false;
            anim.SetTrigger("Next");
            // Wraps forward: from index 2 the next index is 0.
            currentSelectedHero++;
            if (currentSelectedHero > CLASS_COUNT - 1) {
                currentSelectedHero = 0;
            }
            // Both labels are collapsed to zero scale while their text is replaced.
            characterName.rectTransform.localScale = characterDesc.rectTransform.localScale = Vector3.zero;
            characterName.text = classNames[currentSelectedHero];
            characterDesc.text = classDecs[currentSelectedHero];
        }

        public void PrevHero()
        {
            if (isSpinning) { return; }
            isSpinning = true;
            go[currentSelectedHero].GetComponent<CharacterRotater>().enabled = false;
            anim.SetTrigger("Prev");
            // Wraps backward: from index 0 the previous index is 2.
            currentSelectedHero--;
            if (currentSelectedHero < 0) {
                currentSelectedHero = CLASS_COUNT - 1;
            }
            characterName.rectTransform.localScale = characterDesc.rectTransform.localScale = Vector3.zero;
            characterName.text = classNames[currentSelectedHero];
            characterDesc.text = classDecs[currentSelectedHero];
        }

        /// <summary>
        /// Ends a spin and enables the new hero's rotater. It does nothing when no spin is in
        /// progress.
        /// </summary>
        public void SelectHero()
        {
            if (isSpinning == false) { return; }
            isSpinning = false;
            go[currentSelectedHero].GetComponent<CharacterRotater>().enabled = true;
        }

        public void ClickHero()
        {
            this.gameObject.SetActive(false);
        }

        public void PointerEnterSelectHero()
        {
            if (isSpinning) { return; }
        }
        public void PointerExitSelectHero()
        {
            if (isSpinning) { return; }
        }


        /// <summary>
        /// Resets every position to identity world rotation each frame, cancelling any rotation
        /// inherited from the animated parent.
        /// </summary>
        private void Update() {
            for (int i = 0; i < heroPositions.Length; i++) {
                heroPositions[i].rotation = Quaternion.Euler(Vector3.zero);
            }
        }
    }
}
