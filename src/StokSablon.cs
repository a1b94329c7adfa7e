/*
 * One stock template: a DEPO_SEVK_SABLON template with its items, or a special-code value
 * (OzelKodSablon) whose stocks are found through its Id.
 */
using System.Collections.Generic;

namespace DepoSevk
{
    public class StokSablon
    {
        public long Id { get; set; }
        public string SablonAd { get; set; }
        public bool OzelKodSablon { get; set; }
        public List<SablonItem> Stoklar { get; set; }
    }
}
