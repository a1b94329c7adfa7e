/*
 * One DEPO_SEVK_SABLON row of a template: its ID, barcode and stock.
 */
namespace DepoSevk
{
    public class SablonItem
    {
        public long id { get; set; }
        public string Barkod { get; set; }
        public long Stok { get; set; }
    }
}
