using IL4374;namespace ljo230d{internal delegate bool uzI(Fa p0, ICu p1);}
