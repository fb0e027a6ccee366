/*
 * Scatters props over a grid of tiles when its parent WorldSection generates, one row per z step,
 * and despawns them when the section tears down. OnEnable registers Generate and TearDown with the
 * section once. For each row, Generate draws a prop count and picks free tiles from a TileRangeSet
 * of inclusive x-tile ranges. It takes each prop name from a SequenceProducer built on the prop
 * rules, then places and rotates the prop. With spacedOut, tiles beside props in the previous row
 * are removed first, and so are tiles beside matching-axiom props of the previous section's
 * fields, so props do not touch across rows or sections.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class RandomPropField : MonoBehaviour {
    public string axiom;
    /// <summary>
    /// Bounds of the per-row prop count; when max &lt;= min exactly min props are requested each
    /// row.
    /// </summary>
    public int min, max;
    public bool snapToGround;
    /// <summary>
    /// When true, each placed prop also blocks its two neighbouring tiles in its own row and in the
    /// next row.
    /// </summary>
    public bool spacedOut = true;
    /// <summary>
    /// World units between tiles on both x and z; also the divisor that turns the box size into
    /// tile counts.
    /// </summary>
    public int gridSize = 2;

    /// <summary>
    /// Optional; when present its bounds define the placement area, otherwise a fixed tile range
    /// around the transform is used.
    /// </summary>
    private BoxCollider areaBox;
    private void Awake() {
        section = GetComponentInParent<WorldSection>();
        areaBox = GetComponent<BoxCollider>();
    }

    private WorldSection section;
    private GameObject[] props;
    /// <summary>
    /// Keeps the section callbacks from being registered again each time the component is
    /// re-enabled.
    /// </summary>
    private bool attached = false;
    /// <summary>
    /// Hands every spawned prop back to WorldBuilder and clears the array, so the next Generate
    /// starts empty.
    /// </summary>
    void TearDown() {
        foreach (var prop in props)
            WorldBuilder.instance.DespawnProp(prop);
        props = null;
        attached = false;
    }

    private void OnEnable() {
        if (attached) return;
        attached = true;
        section.OnTearDown(TearDown);
        section.OnGenerate(Generate);
    }

    /// <summary>
    /// Free tiles kept as a flat list of inclusive [start, end] pairs in ascending order. total is
    /// the tile count over all pairs, so a random index in [0, total) maps to exactly one free
    /// tile.
    /// </summary>
    class TileRangeSet {
        private List<int> ranges;
        public int total;

        public TileRangeSet(int min, int max) {
            ranges = new List<int>(8);
            ranges.Add(min);
            ranges.Add(max);
            total = max - min + 1;
        }

        /// <summary>
        /// Subtracts the inclusive range min..max: each pair is skipped, dropped whole, trimmed at
        /// one end or split in two. Example: {0,9} minus (3,5) becomes {0,2,6,9} and total drops
        /// from 10 to 7. Because pairs ascend, the loop stops once a pair starts above max.
        /// </summary>
        public void Remove(int min, int max) {
            for (int i = 0; i < ranges.Count; i += 2) {
                int range0 = ranges[i];
                int range1 = ranges[i + 1];
                if (max < range0)
                    break;
                if (min > range1)
                    continue;

                if (min <= range0) {
                    if (max >= range1) {
                        ranges.RemoveRange(i, 2);
                        // Offsets the loop's i += 2 so that the pair which slid into slot i is
                        // still examined.
                        i -= 2;
                        total -= range1 - range0 + 1;
                    } else {
                        ranges[i] = max + 1;
                        total -= max - range0 + 1;
                    }
                } else if (max >= range1) {
                    ranges[i + 1] = min - 1;
                    total -= range1 - min + 1;
                } else {
                    // Inserting min-1 and max+1 between start and end splits one pair into two; i
                    // += 2 skips the new right pair, which lies wholly above max.
                    ranges.Insert(i + 1, min - 1);
                    ranges.Insert(i + 2, max + 1);
                    i += 2;
                    total -= max - min + 1;
                }
            }
        }

        /// <summary>
        /// Walks the pairs, subtracting each size until the index falls inside one. Example:
        /// {0,2,6,9} with index 4 gives 4-3=1, so tile 6+1=7. Returns -1 when index &gt;= total.
        /// </summary>
        public int GetTile(int index) {
            for (int i = 0; i < ranges.Count; i += 2) {
                int range0 = ranges[i];
                int range1 = ranges[i + 1];
                int size = range1 - range0 + 1;
                if (index < size)
                    return range0 + index;
                index -= size;
            }
            return -1;
        }
    }

    private void Generate(System.Random rng) {
        GenerationRules rules = WorldBuilder.GetPropRules();
        SequenceProducer prod = new SequenceProducer(rules, axiom, rng, 0);

        Vector3 min;
        int tileMin, tileMax;
        float maxHeight;
        int z_tiles;

        if (areaBox != null) {
            min = areaBox.bounds.min;
            min.x += 1;
            min.z += 1;
            tileMin = 0;
            // Integer division after rounding: size.x 10 and gridSize 2 give (10-2)/2 = 4, so
            // tiles 0..4 at x offsets 0..8 from the inset corner; size.z 10 gives 5 rows.
            tileMax = Mathf.RoundToInt(areaBox.bounds.size.x - gridSize) / gridSize;
            maxHeight = areaBox.bounds.size.y;
            z_tiles = Mathf.RoundToInt(areaBox.bounds.size.z) / gridSize;
        } else {
            min = transform.position;
            min.z += 1; // Shift in so they don't intrude on the pipe valley.
            // Without a box: tiles -3..5 around the transform, a 4-unit raycast height and one row
            // per section step.
            tileMin = -3;
            tileMax = 5;
            maxHeight = 4.0f;
            z_tiles = section.sectionSteps;
        }
        var tileSet = new TileRangeSet(tileMin, tileMax);

        if (spacedOut && section.previous != null) {
            var prevFields = section.previous.GetComponentsInChildren<RandomPropField>();
            foreach (var pfield in prevFields) {
                if (axiom != pfield.axiom)
                    continue;
                foreach (var obj in pfield.props) {
                    Vector3 offset = obj.transform.position - min;
                    
                    // Ignore props on the previous count
                    if (offset.z < -2.0f)
                        continue;

                    // Converts the prop's x offset to a tile and blocks it and both neighbours in
                    // this section's first row.
                    int tile = Mathf.RoundToInt(offset.x / gridSize);
                    tileSet.Remove(tile - 1, tile + 1);
                }
            }
        }

        var allObjs = new List<GameObject>();
        int index = 0;
        while (true) {
            var rowObjs = new List<GameObject>();

            // Next's upper bound is exclusive, hence max + 1; min 1 and max 3 give 1, 2 or 3
            // props.
            int count = this.max <= this.min ? this.min : rng.Next(this.min, this.max + 1);
            for (int i = 0; i < count; i++) {
                // Ends the row early once no free tile remains, so a row can hold fewer props than
                // count.
                if (tileSet.total <= 0) break;

                int tileIndex = rng.Next(tileSet.total);
                int tile = tileSet.GetTile(tileIndex);
                if (spacedOut)
                    tileSet.Remove(tile - 1, tile + 1);
                else
                    tileSet.Remove(tile, tile);

                string propName = prod.GetNextSymbol();
                // Resetting to the axiom makes each prop a fresh first draw from the rules.
                prod.Reset(axiom, rng);

                // A "+" prefix means no rotation and "*" means any Y angle; the prefix is stripped
                // before the prop lookup.
                bool isFullConstraint = propName.StartsWith("+");
                bool isOrientedRand = propName.StartsWith("*");
                if (isFullConstraint || isOrientedRand) propName = propName.Substring(1);
                var obj = WorldBuilder.instance.GetProp(propName);
                obj.transform.SetParent(transform);
        
                // Move the object to one of the allowed spots.
                var pos = min + new Vector3(tile * gridSize, 0.0f, index * gridSize);
                RaycastHit hit;
                // Casts down from maxHeight above the spot over maxHeight units; on a miss the
                // prop keeps the corner's height.
                if (snapToGround && Physics.Raycast(pos + Vector3.up * maxHeight, -Vector3.up, out hit, maxHeight))
                    pos.y = hit.point.y;
                obj.transform.position = pos;

                // Rotate the object a random interval from 0-3 quarters.
                if (isFullConstraint) {
                    // No rotation.
                    obj.transform.localEulerAngles = Vector3.zero;
                } else if (isOrientedRand) {
                    // Random rotation on the Y axis.
                    obj.transform.localEulerAngles = new Vector3(0f, (float)rng.NextDouble() * 360f, 0f);
                } else {
                    // Random quarter rotation.
                    obj.transform.localEulerAngles = new Vector3(0.0f, rng.Next(4) * 90.0f, 0.0f);
                }
                rowObjs.Add(obj);

                obj.SetActive(true);
            }
            allObjs.AddRange(rowObjs);

            // The count is checked after the row is built, so at least one row is produced even
            // when z_tiles <= 0.
            if (++index >= z_tiles)
                break;

            // Each row starts with all tiles free; with spacedOut the previous row's tiles and
            // their neighbours are then blocked.
            tileSet = new TileRangeSet(tileMin, tileMax);
            if (!spacedOut) continue;
            foreach (var obj in rowObjs) {
                Vector3 offset = obj.transform.position - min;
                int tile = Mathf.RoundToInt(offset.x / 2.0f);
                tileSet.Remove(tile - 1, tile + 1);
            }
        }

        // Kept for TearDown and read by the next section's fields for cross-section spacing.
        props = allObjs.ToArray();
    }
}
