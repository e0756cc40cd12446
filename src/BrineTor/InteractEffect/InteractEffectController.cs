/*
 * Maps string ids to effect GameObjects so other code can find an effect by id. Add registers an
 * effect or replaces the one already under that id. Remove drops every id that points at a given
 * object, and the lookups return false or null for an unknown id. The two curves are fields set in
 * the inspector.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrineTor.InteractEffect
{
    /// <summary>
    /// Sits on the effects' spawn pool: keeps the spawned effects that have an id, and the curves the effects ease by.
    /// </summary>
    public class InteractEffectController : MonoBehaviour
    {
        public AnimationCurve ItemSpendScaleCurve;
        public AnimationCurve ItemSpendPositionCurve;

        readonly Dictionary<string, GameObject> _Effects = new Dictionary<string, GameObject>();

        public void Add(GameObject effect, string id)
        {
            // A null id can't be a dictionary key, so effects without an id are simply not
            // tracked.
            if (id != null)
            {
                _Effects[id] = effect;
            }
        }

        public void Remove(GameObject effect)
        {
            // The keys are collected first and removed afterwards, because changing a Dictionary
            // while enumerating it throws.
            var ids = new List<string>();
            foreach (var pair in _Effects)
            {
                if (pair.Value == effect)
                {
                    ids.Add(pair.Key);
                }
            }
            foreach (var id in ids)
            {
                _Effects.Remove(id);
            }
        }

        public bool Contains(string id)
        {
            return _Effects.ContainsKey(id);
        }

        public GameObject GetEffectByName(string id)
        {
            GameObject effect;
            return _Effects.TryGetValue(id, out effect) ? effect : null;
        }
    }
}
