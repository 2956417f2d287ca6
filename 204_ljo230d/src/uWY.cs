using IL4374;namespace ljo230d{internal interface uWY{void AW(uzJ p0);}}
