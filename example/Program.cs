// The host's part: loads the plug-in as BepInEx would, on a GameObject, so that Unity's Awake runs.
using PeltaLix.ForgeReforgedCompat;
using UnityEngine;

new GameObject().AddComponent<Plugin>();
