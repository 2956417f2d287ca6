/*
 * Overrides the result hook that StoredProcedureOperation.ProcessResults calls before Context.ka.
 * It copies raw location fields such as country_code and lat_north to column names and clears each
 * copied source under its ggl: prefix.
 */
namespace CalendarEvents {
internal class LocationMapOperation : StoredProcedureOperation {
  protected internal override void MapLocationAttributes(AttributeItemBase row) {
    if (!StringUtil2.LC(row.GetAttr("area_level_1"))) {
      row.SetAttr("area", row.GetAttr("area_level_1"));
      // The read uses the bare name and the clear uses the ggl:-prefixed name; a field for which
      // LC holds is neither copied nor cleared.
      row.ClearAttrs("ggl:area_level_1");
    }
    if (!StringUtil2.LC(row.GetAttr("country_code"))) {
      row.SetAttr("CountryCode", row.GetAttr("country_code"));
      row.ClearAttrs("ggl:country_code");
    }
    if (!StringUtil2.LC(row.GetAttr("country_name"))) {
      row.SetAttr("CountryName", row.GetAttr("country_name"));
      row.ClearAttrs("ggl:country_name");
    }
    if (!StringUtil2.LC(row.GetAttr("lat_north"))) {
      row.SetAttr("LatitudeNorth", row.GetAttr("lat_north"));
      row.ClearAttrs("ggl:lat_north");
    }
    if (!StringUtil2.LC(row.GetAttr("lat_south"))) {
      row.SetAttr("LatitudeSouth", row.GetAttr("lat_south"));
      row.ClearAttrs("ggl:lat_south");
    }
    if (!StringUtil2.LC(row.GetAttr("lon_east"))) {
      row.SetAttr("LongitudeEast", row.GetAttr("lon_east"));
      row.ClearAttrs("ggl:lon_east");
    }
    if (!StringUtil2.LC(row.GetAttr("lon_west"))) {
      row.SetAttr("LongitudeWest", row.GetAttr("lon_west"));
      row.ClearAttrs("ggl:lon_west");
    }
    if (!StringUtil2.LC(row.GetAttr("postal_code"))) {
      row.SetAttr("PostalCode", row.GetAttr("postal_code"));
      row.ClearAttrs("ggl:postal_code");
    }
    if (!StringUtil2.LC(row.GetAttr("street_number"))) {
      row.SetAttr("ThoroughFare", row.GetAttr("street_number"));
      row.ClearAttrs("ggl:street_number");
    }
    if (!StringUtil2.LC(row.GetAttr("route"))) {
      // route is appended to ThoroughFare with no separator, so street_number 12 and route Main St
      // give 12Main St; this depends on the street_number block running first.
      row.SetAttr("ThoroughFare", row.GetAttr("ThoroughFare") + row.GetAttr("route"));
      row.ClearAttrs("ggl:route");
    }
  }
}
}
