/*
 * Pairs one combined material with the list of source materials it groups.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MB_MultiMaterial
{
    public Material combinedMaterial;
    public List<Material> sourceMaterials = new List<Material>();
}
