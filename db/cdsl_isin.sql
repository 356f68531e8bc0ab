-- cdslISINMaster.aspx: import the depository's ISIN master (CD03) file.
-- The file: one ISIN a line, "ISIN,name,security type,status,face value", e.g.
-- INE002A01018,RELIANCE INDUSTRIES LTD,EQUITY,ACTIVE,10. Security type COMMODITY marks a commodity ISIN.

drop table if exists Master_CDSLISIN cascade;
create table Master_CDSLISIN (
    CDSLISIN_Number varchar(12) primary key,
    CDSLISIN_Name varchar(200),
    CDSLISIN_SecurityType varchar(50),
    CDSLISIN_Status varchar(20),
    CDSLISIN_FaceValue numeric(18,4),
    CDSLISIN_ModifyUser varchar(20),
    CDSLISIN_ModifyDateTime timestamp
);

-- 0 when imported; 7330 (nothing stored) when a line is not five fields with a 12-character ISIN.
-- Commodity ISINs are kept only when Commodities is TRUE.
create or replace function SP_Import_CDSLISINCD03(FilePath varchar, Module varchar, ModifyUser varchar, Commodities varchar)
returns table(result int) as $$
declare
    lines text[] := array(select l from regexp_split_to_table(pg_read_file(FilePath), E'\r?\n') l where trim(l) <> '');
    line text;
begin
    foreach line in array lines loop
        if array_length(string_to_array(line, ','), 1) <> 5 or length(trim(split_part(line, ',', 1))) <> 12 then
            return query select 7330;
            return;
        end if;
    end loop;

    insert into Master_CDSLISIN
    select trim(f[1]), trim(f[2]), trim(f[3]), trim(f[4]), nullif(trim(f[5]), '')::numeric, ModifyUser, now()
      from (select string_to_array(l, ',') f from unnest(lines) l) x
     where Commodities = 'TRUE' or upper(trim(f[3])) <> 'COMMODITY'
    on conflict (CDSLISIN_Number) do update set
        CDSLISIN_Name = excluded.CDSLISIN_Name, CDSLISIN_SecurityType = excluded.CDSLISIN_SecurityType,
        CDSLISIN_Status = excluded.CDSLISIN_Status, CDSLISIN_FaceValue = excluded.CDSLISIN_FaceValue,
        CDSLISIN_ModifyUser = excluded.CDSLISIN_ModifyUser, CDSLISIN_ModifyDateTime = excluded.CDSLISIN_ModifyDateTime;
    return query select 0;
end
$$ language plpgsql;
