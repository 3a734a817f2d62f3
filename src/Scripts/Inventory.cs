/*
 * Records how many of each airplane the player owns, with one entry per airplane given to the
 * constructor.
 */
using System.Collections.Generic;
using System.Linq;

public class Inventory {
    public class Entry {
        public int Amount;
    }

    private readonly Dictionary<AirplaneData, Entry> _items = new Dictionary<AirplaneData, Entry>();

    public Inventory(IEnumerable<AirplaneData> airplanes) {
        foreach (var airplane in airplanes) {
            _items[airplane] = new Entry();
        }
    }

    /// <summary>
    /// An airplane not passed to the constructor throws KeyNotFoundException.
    /// </summary>
    public Entry this[AirplaneData airplane] {
        get { return _items[airplane]; }
    }

    /// <summary>
    /// Owned means an amount above zero.
    /// </summary>
    public bool Contains(AirplaneData airplane) {
        return this[airplane].Amount > 0;
    }

    public IEnumerable<T> GetItemsData<T>() {
        return _items.Keys.OfType<T>();
    }
}
