/*
 * Applies a torch's colour and optional override materials to a beam mesh renderer and a glow
 * sprite.
 */
using UnityEngine;

public class Torch : MonoBehaviour
{
    [Header("Torch Beam Mesh")]
    public MeshRenderer torchBeam;
    public SpriteRenderer torchGlow;

    public void AssignTorch() { }

    public void SetTorchBeamColour(TorchLoadScriptable _data)
    {
        // With an override, every beam slot gets its own new copy of the override material, tinted
        // with the torch colour. Without one, each existing slot is tinted in place.
        if (_data.beamOverrideMat != null)
        {
            Material[] mats = torchBeam.materials;

            for (int i = 0; i < torchBeam.materials.Length; i++)
            {
                mats[i] = new Material(_data.beamOverrideMat);
                mats[i].SetColor("_Tint", _data.torchColour);
            }

            torchBeam.materials = mats;
        }
        else
        {
            for (int i = 0; i < torchBeam.materials.Length; i++)
            {
                torchBeam.materials[i].SetColor("_Tint", _data.torchColour);
            }
        }

        // An override material replaces the glow sprite's material. The colour is set in both
        // branches.
        if (_data.glowOverrideMat)
        {
            torchGlow.color = _data.torchColour;
            torchGlow.material = _data.glowOverrideMat;
        }
        else
        {
            torchGlow.color = _data.torchColour;
        }
    }
}
