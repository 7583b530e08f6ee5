"_CreateObjectAx@8" = CreateObjectAx;
