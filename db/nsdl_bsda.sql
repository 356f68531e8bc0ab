-- NSDLBSDA.aspx: import a file that marks depository accounts as Basic Services Demat Accounts.
-- The file: one account a line, "DP id,client id,flag" (flag Y or N), e.g. IN300999,10000001,Y.
-- The flag lands in Master_NsdlClients.NsdlClients_BSDA (Segment 9) or
-- Master_CDSLClients.CdslClients_BSDA (Segment 10), both in schema.sql.

-- [0] one row: how many accounts were updated; [1] the listed accounts the master does not hold.
create or replace function Import_NSDL_BSDA(Segment varchar, CompanyID varchar, FilePath varchar, ModifyUser bigint)
returns setof refcursor as $$
declare
    dp varchar[];
    cl varchar[];
    fl varchar[];
    updated int;
    result refcursor;
    missing refcursor;
begin
    select array_agg(trim(split_part(l, ',', 1))), array_agg(trim(split_part(l, ',', 2))), array_agg(upper(trim(split_part(l, ',', 3))))
      into dp, cl, fl
      from regexp_split_to_table(pg_read_file(FilePath), E'\r?\n') l
     where trim(l) <> '';

    if Segment = '9' then
        update Master_NsdlClients set NsdlClients_BSDA = f.fl
          from unnest(dp, cl, fl) f(dp, cl, fl)
         where NsdlClients_DPID = f.dp and NsdlClients_BenAccountID = f.cl;
        get diagnostics updated = row_count;
        open missing for select f.dp as "DP ID", f.cl as "Client ID", f.fl as "BSDA" from unnest(dp, cl, fl) f(dp, cl, fl)
         where not exists (select 1 from Master_NsdlClients where NsdlClients_DPID = f.dp and NsdlClients_BenAccountID = f.cl);
    else
        update Master_CDSLClients set CdslClients_BSDA = f.fl
          from unnest(dp, cl, fl) f(dp, cl, fl)
         where CDSLClients_DPID = f.dp and CdslClients_BenAccountNumber = f.cl;
        get diagnostics updated = row_count;
        open missing for select f.dp as "DP ID", f.cl as "Client ID", f.fl as "BSDA" from unnest(dp, cl, fl) f(dp, cl, fl)
         where not exists (select 1 from Master_CDSLClients where CDSLClients_DPID = f.dp and CdslClients_BenAccountNumber = f.cl);
    end if;

    open result for select updated || ' Accounts Updated Successfully' as "Message";
    return next result;
    return next missing;
end
$$ language plpgsql;
