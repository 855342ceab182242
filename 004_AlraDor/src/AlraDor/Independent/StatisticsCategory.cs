/*
 * Keeps one category of statistics as an in-memory table mapping names to boxed strings, ints and
 * floats, persisted through StatisticsSaveSystem under keys of the form prefix_name. A subclass
 * supplies the defaults in AddAllEntry. The prefix constructor then overlays saved values with
 * LoadData and writes the whole table back with SaveAll. Edits made through AddEntry, SetEntry and
 * the arithmetic helpers are pushed onto a change stack, which SaveAllChanges or SaveLastChange
 * later writes out. A static event lets ForceReload rebuild every instance that subscribed in its
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlraDor.Independent
{
    public abstract class StatisticsCategory
    {
        /// <summary>
        /// Read by BuildSavingToken. It is set by the prefix constructor or by LateCatName, but not
        /// by the parameterless constructor.
        /// </summary>
        public string CATEGORY_PREFIX => _catPrefix;
        protected string _catPrefix;

        public StatisticsCategoryType Category => category;

        private StatisticsCategoryType category;

        public delegate void OnForcedReload();

        /// <summary>
        /// Static, so one ForceReload call reaches every instance whose constructor added Reload.
        /// </summary>
        public static event OnForcedReload e_OnReloadForced;

        /// <summary>
        /// The runtime type of each default stored here decides which typed read LoadData uses for
        /// that name.
        /// </summary>
        private Dictionary<string, object> entry = new Dictionary<string, object>();
        /// <summary>
        /// Pending edits, newest on top. SaveLastChange pops the newest one, while SaveAllChanges
        /// replays them oldest first.
        /// </summary>
        private Stack<StatisticsChange> changes = new Stack<StatisticsChange>();

        public StatisticsCategory(string catPrefix)
        {
            _catPrefix = catPrefix;
            try
            {
                StatisticsSaveSystem.Initialize();
                Clear();
                // This virtual call runs the subclass override before the subclass constructor
                // body, so the override can rely only on field initializers.
                AddAllEntry();
                // Must follow AddAllEntry, because LoadData only looks up names already present in
                // entry.
                LoadData();
                // Writes every name back, so names that only have a default get a stored value
                // too.
                SaveAll();
            }
            catch (Exception x)
            {
                // The exception is logged rather than rethrown, so the object still exists with
                // whatever entries were set up before the throw.
                UnityEngine.MonoBehaviour.print("Failed to initialized drill statistics! Error: " + x.Message);
                UnityEngine.Debug.LogError("Failed to initialized drill statistics! Error: " + x.Message);
            }
            // Subscribes even when setup failed, so a later ForceReload runs Clear, AddAllEntry,
            // LoadData and SaveAll again.
            e_OnReloadForced += Reload;
        }

        ~StatisticsCategory()
        {
            e_OnReloadForced -= Reload;
        }

        /// <summary>
        /// Builds only the defaults, with no Initialize, load or save, because there is no prefix
        /// yet. LateCatName supplies the prefix and then loads and saves.
        /// </summary>
        public StatisticsCategory()
        {
            try
            {
                Clear();
                AddAllEntry();
            }
            catch (Exception x)
            {
                UnityEngine.Debug.Log($"Failed to initialized drill statistics! Error: {x.Message}");
            }
            e_OnReloadForced += Reload;
        }

        private void Reload()
        {
            Clear();
            AddAllEntry();
            LoadData();
            SaveAll();
        }

        /// <summary>
        /// Re-reads under the new keys. Values found there replace the current ones, names with
        /// nothing saved keep their current value, and SaveAll writes them all under the new
        /// prefix. For example, switching from "A" to "B" with nothing saved under B copies A's
        /// values to B.
        /// </summary>
        public void LateCatName(string catName)
        {
            _catPrefix = catName;

            LoadData();
            SaveAll();
        }

        protected abstract void AddAllEntry();

        protected void Clear()
        {
            entry.Clear();
            changes.Clear();
        }

        /// <summary>
        /// Prefix "Cat" and accessor "hits" give "Cat_hits". A null prefix interpolates as empty,
        /// giving "_hits".
        /// </summary>
        public string BuildSavingToken(string accessor)
        {
            return $"{CATEGORY_PREFIX}_{accessor}";
        }

        #region GETTING
        public bool TryGetString(string name, out string result)
        {
            bool success = TryGetValue(name, out object o);
            result = o as string;
            return success;
        }

        /// <summary>
        /// Success only reports that the name exists. An int stored under the name returns true
        /// with result 0.
        /// </summary>
        public bool TryGetFloat(string name, out float result)
        {
            bool success = TryGetValue(name, out object o);
            result = o is float f ? f : 0f;
            return success;
        }

        public bool TryGetInt(string name, out int result)
        {
            bool success = TryGetValue(name, out object o);
            result = o is int i ? i : 0;
            return success;
        }

        /// <summary>
        /// Unlike the Try forms, these throw when the name is missing, and the casts are unboxing.
        /// So GetFloat on a stored int 5 throws InvalidCastException instead of returning 5f, and
        /// GetString returns null for a non-string.
        /// </summary>
        public string GetString(string name) => GetValue(name) as string;
        public float GetFloat(string name) => (float)GetValue(name);
        public int GetInt(string name) => (int)GetValue(name);
        #endregion

        public bool TryGetValue(string name, out object obj)
        {
            if (HasEntry(name, out object o))
            {
                obj = o;
                return true;
            }
            else
            {
                obj = null;
                return false;
            }
        }

        /// <summary>
        /// Any lookup failure, including a missing or null name, becomes a plain Exception naming
        /// the key. Callers therefore cannot catch KeyNotFoundException from this method.
        /// </summary>
        public object GetValue(string name)
        {
            object result = null;
            try
            {
                result = entry[name];
            }
            catch (Exception)
            {
                result = null;
                throw new Exception(name + " was not found in entry");
            }
            return result; 
        }

        public bool HasEntry(string name, out object value)
        {
            bool hasEntry = HasEntry(name);
            if (hasEntry)
            {
                value = entry[name];
                return hasEntry;
            }
            else
            {
                value = null;
                return hasEntry;
            }
        }

        /// <summary>
        /// A linear scan with ordinal string Equals, matching the same names as ContainsKey at O(n)
        /// cost. A null name returns false here, where ContainsKey would throw.
        /// </summary>
        public bool HasEntry(string name)
        {
            bool result = false;
            foreach (string key in entry.Keys)
            {
                if (key.Equals(name))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public void AddEntry(string name, object value)
        {
            // The change is built first, so a value other than string, int, float or null throws
            // inside StatisticsChange before anything is inserted.
            StatisticsChange change = new StatisticsChange(name, null, value, StatisticsChange.StatisticsChangeFlags.AddedEntry);
            changes.Push(change);
            try
            {
                entry.Add(name, value);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Only a brand-new name goes through AddEntry and is recorded as a change. An override
        /// writes entry directly, so SaveAllChanges will not persist it, though SaveAll will.
        /// </summary>
        public void TryAddEntry(string name, object value, bool @override = false)
        {
            if (entry.ContainsKey(name))
            {
                if (@override)
                    entry[name] = value;
                else
                    return;
            }
            else
                AddEntry(name, value);
        }

        public void SetEntry(string name, object value)
        {
            // Reads the current value first, so a missing name throws KeyNotFoundException before
            // anything is pushed.
            StatisticsChange change = new StatisticsChange(name, entry[name], value, StatisticsChange.StatisticsChangeFlags.ValueModification);
            changes.Push(change);
            entry[name] = value;
        }

        /// <summary>
        /// An existing name is overwritten without a change record. Only the create path records
        /// one, through AddEntry.
        /// </summary>
        public void TrySetEntry(string name, object value,  bool create = false)
        {
            if (HasEntry(name))
                entry[name] = value;
            else
            {
                if (create)
                    AddEntry(name, value);
            }
        }

        /// <param name="addBy"> both parameters needs to be same type</param>
        public void AddToValue(string name, object addBy)
        {
            // The operand must match the stored type exactly: int with int, float with float.
            // Adding 2 to a stored 3 stores 5 and records a change from 3 to 5. Adding 2f to a
            // stored 3 throws TypeAccessException and leaves the value unchanged.
            object result = null;
            object oldValue = GetValue(name);
            if (oldValue is int oldInt)
            {
                if (addBy is int number)
                    result = oldInt + number;
                else throw new TypeAccessException($"Invalid type for addition. Name {name} add by {addBy}");
            }
            else if (oldValue is float oldFloat)
            {
                if (addBy is float number)
                    result = oldFloat + number;
                else throw new TypeAccessException($"Invalid type for addition. Name {name} add by {addBy}");
            }
            else throw new TypeAccessException($"Invalid type for addition. Name {name} add by {addBy}");

            StatisticsChange change = new StatisticsChange(name, oldValue, result, StatisticsChange.StatisticsChangeFlags.ValueModification);
            changes.Push(change);
            entry[name] = result;
        }

        /// <param name="subtractBy"> both parameters needs to be same type</param>
        public void SubtractFromValue(string name, object subtractBy)
        {
            // Follows the same exact-type rules as AddToValue. Subtracting 4 from a stored 10
            // stores 6 and records a change from 10 to 6.
            object result = null;
            object oldValue = GetValue(name);
            if (oldValue is int oldInt)
            {
                if (subtractBy is int number)
                    result = oldInt - number;
                else throw new TypeAccessException("Invalid type for addition");
            }
            else if (oldValue is float oldFloat)
            {
                if (subtractBy is float number)
                    result = oldFloat - number;
                else throw new TypeAccessException("Invalid type for addition");
            }
            else throw new TypeAccessException("Invalid type for addition");

            StatisticsChange change = new StatisticsChange(name, oldValue, result, StatisticsChange.StatisticsChangeFlags.ValueModification);
            changes.Push(change);
            entry[name] = result;
        }

        /// <param name="multiplyBy"> both parameters needs to be same type</param>
        public void MultiplyFromValue(string name, object multiplyBy)
        {
            // Follows the same exact-type rules. Multiplying a stored 3 by 4 stores 12.
            object result = null;
            object oldValue = GetValue(name);
            if (oldValue is int oldInt)
            {
                if (multiplyBy is int number)
                    result = oldInt * number;
                else throw new TypeAccessException("Invalid type for addition");
            }
            else if (oldValue is float oldFloat)
            {
                if (multiplyBy is float number)
                    result = oldFloat * number;
                else throw new TypeAccessException("Invalid type for addition");
            }
            else throw new TypeAccessException("Invalid type for addition");

            StatisticsChange change = new StatisticsChange(name, oldValue, result, StatisticsChange.StatisticsChangeFlags.ValueModification);
            changes.Push(change);
            entry[name] = result;
        }

        /// <param name="divideBy"> both parameters needs to be same type</param>
        public void DivideFromValue(string name, object divideBy)
        {
            // Int division truncates toward zero, so dividing a stored 7 by 2 stores 3. Dividing
            // an int by 0 throws DivideByZeroException, while dividing a float by 0f gives
            // infinity.
            object result = null;
            object oldValue = GetValue(name);
            if (oldValue is int oldInt)
            {
                if (divideBy is int number)
                    result = oldInt / number;
                else throw new TypeAccessException("Invalid type for addition");
            }
            else if (oldValue is float oldFloat)
            {
                if (divideBy is float number)
                    result = oldFloat /number;
                else throw new TypeAccessException("Invalid type for addition");
            }
            else throw new TypeAccessException("Invalid type for addition");

            StatisticsChange change = new StatisticsChange(name, oldValue, result, StatisticsChange.StatisticsChangeFlags.ValueModification);
            changes.Push(change);
            entry[name] = result;
        }

        public void ClearChanges()
        {
            changes.Clear();
        }

        /// <summary>
        /// Writes every entry under the current prefix, whatever the change stack holds, and leaves
        /// the stack untouched.
        /// </summary>
        public void SaveAll()
        {
            foreach (string key in entry.Keys)
            {
                object value = entry[key];
                SaveEntry(key, value);
            }
        }

        public void SaveEntry(string name, object value)
        {
            StatisticsSaveSystem.SaveDataToStatistics(BuildSavingToken(name), value);
        }

        /// <summary>
        /// Only the new value is written. The change's old value and flags are not used here.
        /// </summary>
        public void SaveChange(StatisticsChange changeToSave) => StatisticsSaveSystem.SaveDataToStatistics(BuildSavingToken(changeToSave.accessor), changeToSave.newValue);

        /// <summary>
        /// Changes are written oldest first, so when one name changed several times its latest
        /// value is what remains stored.
        /// </summary>
        public void SaveAllChanges()
        {
            foreach (StatisticsChange change in changes.Reverse())
                SaveChange(change);
            // Emptied after writing, so a later call does not write the same changes again.
            changes.Clear();
        }

        /// <summary>
        /// Writes only the newest change and removes it, leaving older changes pending. On an empty
        /// stack, Pop throws InvalidOperationException.
        /// </summary>
        public void SaveLastChange()
        {
            StatisticsChange change = changes.Pop();
            SaveChange(change);
        }

        /// <summary>
        /// Each stored default picks the typed read, so a name added with 0 is read as an int and
        /// one added with 0f as a float. Names with nothing saved keep the value already in entry.
        /// </summary>
        public void LoadData()
        {
            try
            {
                // Loaded values are not edits, so pending changes are dropped before entries are
                // overwritten.
                changes.Clear();
                // ElementAt starts a fresh enumeration on each pass, so the assignment to
                // entry[key] never happens under an open enumerator of the same dictionary.
                for (int i = 0; i < entry.Keys.Count; i++)
                {
                    string key = entry.Keys.ElementAt(i);
                    object value = entry[key];
                    string token = BuildSavingToken(key);
                    try
                    {
                        if (value is string)
                            entry[key] = StatisticsSaveSystem.GetObjectFromStatistics<string>(token);
                        else if (value is int)
                            entry[key] = StatisticsSaveSystem.GetObjectFromStatistics<int>(token);
                        else if (value is float)
                            entry[key] = StatisticsSaveSystem.GetObjectFromStatistics<float>(token);
                        else
                            UnityEngine.Debug.LogError($"Invalid type {value.GetType()} used when loading from statistics");
                    }
                    catch (KeyNotFoundException) // no saved data of that token
                    {
                        continue;
                    }
                }
            }
            catch (Exception) // player stat has been tempered with: back to the defaults
            {
                // Any exception other than KeyNotFoundException, for any key, ends the whole loop
                // here, so values already loaded are discarded as well.
                entry.Clear();
                AddAllEntry();
                SaveAll();
            }
        }

        internal static void ForceReload()
        {
            // The null-conditional call makes this do nothing when no instance is subscribed.
            e_OnReloadForced?.Invoke();
        }

        public enum NumericalOperators
        {
            Addition,
            Subtraction,
            Multiplication,
            Division
        }

        /// <summary>
        /// An immutable record of one edit: the name, the value before (null for an added entry),
        /// the value after, the flag and a type tag.
        /// </summary>
        public class StatisticsChange
        {
            public readonly StatisticsChangeFlags flags;
            public readonly ValueType type;
            public readonly string accessor;
            public readonly object oldValue;
            public readonly object newValue;

            public StatisticsChange(string accessor, object oldValue, object newValue, StatisticsChangeFlags flags = StatisticsChangeFlags.None)
            {
                this.accessor = accessor;
                this.oldValue = oldValue;
                this.newValue = newValue;
                this.flags = flags;
                // The type tag comes from the new value, falling back to the old one. Both null
                // gives None, and any value other than string, int or float throws from GetType.
                this.type = GetType(newValue != null ? newValue : oldValue);
            }

            public ValueType GetType(object obj)
            {
                if (obj == null) return ValueType.None;

                if (obj is string)
                    return ValueType.String;
                if (obj is int)
                    return ValueType.Int;
                if (obj is float)
                    return ValueType.Float;

                throw new Exception("Invalid type");
            }

            /// <summary>
            /// Marked as combinable bits. The shown callers pass one flag at a time, and SetEntry
            /// and all four arithmetic helpers use ValueModification.
            /// </summary>
            [Flags]
            public enum StatisticsChangeFlags
            {
                None = 0,
                AddedEntry = 1,
                ValueModification = 2
            }

            public enum ValueType
            {
                None = 0,
                String = 1,
                Int = 2,
                Float = 3
            }
        }
    }
}
