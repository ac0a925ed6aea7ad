/*
 * Builds the endless-mode map list. Start sets the title and then calls CreateContent.
 * CreateContent makes one EndlessContent from the prefab for each MapTypes value, puts it under
 * container, resets its scale, and initialises it with the map and its position in the enum order.
 * Each entry is then stored in levels, keyed by map type.
 */
namespace UI
{
    using System.Collections.Generic;
    using UnityEngine;

    public class EndlessWindow : Window
    {
        public static EndlessWindow instance;

        //prefab
        public RectTransform container;
        public EndlessContent contentPrefab;

        //content
        Dictionary<MapTypes, EndlessContent> levels { get; set; }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        void Start()
        {
            InitWindow();

            if (title != null)
            {
                title.SetText(TextTypes.endlessWindowTitle);
            }

            CreateContent();
        }

        void CreateContent()
        {
            if (contentPrefab == null)
            {
                return;
            }

            levels = new Dictionary<MapTypes, EndlessContent>();

            int[] arrayMaps = Helper.GetEnumValuesAsInt<MapTypes>();

            for (int i = 0; i < arrayMaps.Length; i++)
            {
                EndlessContent content;

                // The prefab is read through the static instance, not this, so this relies on this
                // window being the instance set in Awake.
                if ((content = Instantiate(instance.contentPrefab, new Vector3(), Quaternion.identity))!= null)
                {
                    // SetParent keeps the world transform by default, which is why the local scale
                    // is reset to 1 on the next line.
                    content.transform.SetParent(container);

                    content.transform.localScale = new Vector3(1, 1, 1);
                    
                    content.Init((MapTypes)arrayMaps[i], i);

                    // Dictionary.Add throws on a repeated key, so two MapTypes names with the same
                    // value would stop the loop here.
                    levels.Add((MapTypes)arrayMaps[i], content);
                }
            }
        }
    }
}
