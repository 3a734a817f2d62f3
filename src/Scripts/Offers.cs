/*
 * Keeps its own list of the offers given at start.
 */
using System.Collections.Generic;

public class Offers {
    public List<Offer> OffersList;

    public Offers(IEnumerable<Offer> offers) {
        OffersList = new List<Offer>(offers);
    }
}
