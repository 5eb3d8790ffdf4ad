using System.Collections.Generic;
using UnityEngine;

namespace Game_4
{
    /// <summary>
    /// Scene references of the drag-the-piece game (platform 4). The pieces are built under
    /// rootPre and their slots under rootRes at run time.
    /// </summary>
    public class Game4Form : MonoBehaviour
    {
        public GameObject bg;
        public GameObject videoRoot;
        public GameObject main;
        public GameObject selectionRoot;
        public GameObject characterRoot;
        public GameObject itemRoot;
        public GameObject maxIndexRoot;
        public GameObject prefabSelection;

        /// <summary>Piece prefab: an Image with a PrefControl naming its letter part.</summary>
        public GameObject prefabPre;
        /// <summary>Slot prefab: an Image shown where the right piece belongs.</summary>
        public GameObject prefabRes;
        public RootPre rootPre;
        public RootRes rootRes;

        public FillBar_4 fillbar;
        public GameHelper helper;
    }

    /// <summary>
    /// Parent of the pieces; listPre holds each piece's letter part in piece order.
    /// </summary>
    public class RootPre : MonoBehaviour
    {
        public List<GameObject> listPre = new List<GameObject>();
    }

    /// <summary>
    /// Parent of the slots; listRes holds the slots in piece order.
    /// </summary>
    public class RootRes : MonoBehaviour
    {
        public List<GameObject> listRes = new List<GameObject>();
    }
}
