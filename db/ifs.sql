-- IFS master (management/IFS.aspx): the IFS records, their insert/delete procedure and the
-- client information the page exports.

drop table if exists Master_IFS cascade;
create table Master_IFS (
    IFS_ID serial primary key,
    IFS_Name varchar(100) not null,
    IFS_Code varchar(20),
    IFS_DOInc timestamp,                    -- date of incorporation
    IFS_FaceValue numeric(18,4),
    IFS_Currency int,                       -- master_currency
    IFS_Units numeric(18,4),
    IFS_FundInvested numeric(18,2),
    IFS_CurrentValue numeric(18,2),
    IFS_NAV numeric(18,4),
    IFS_CreateUser int,
    IFS_CreateDateTime timestamp default now()
);

-- InsertIFS adds a record from the grid's edit form (DOInc as dd-mm-yyyy; Currency as the
-- currency's id or alpha code); DeleteIFS removes the record IFS_ID.
drop function if exists PRC_IFSINSERTUPDATEFETCHDELETE;
create function PRC_IFSINSERTUPDATEFETCHDELETE(Action varchar, IFS_ID varchar default null, USERID varchar default null,
    "name" varchar default null, Code varchar default null, DOInc varchar default null, Face_Value varchar default null,
    Currency varchar default null, Units_Issued varchar default null, Fund_Invested varchar default null,
    Fund_Value varchar default null, Current_NAV varchar default null)
returns table (rows_affected int) as $$
declare n int := 0;
begin
    if Action = 'InsertIFS' then
        insert into Master_IFS (IFS_Name, IFS_Code, IFS_DOInc, IFS_FaceValue, IFS_Currency, IFS_Units, IFS_FundInvested,
            IFS_CurrentValue, IFS_NAV, IFS_CreateUser)
        values ($4, nullif(trim(Code), ''), to_date(nullif(trim(DOInc), ''), 'DD-MM-YYYY'), nullif(trim(Face_Value), '')::numeric,
            (select c.Currency_ID from master_currency c where c.Currency_ID::text = trim(Currency) or c.Currency_AlphaCode = upper(trim(Currency))),
            nullif(trim(Units_Issued), '')::numeric, nullif(trim(Fund_Invested), '')::numeric, nullif(trim(Fund_Value), '')::numeric,
            nullif(trim(Current_NAV), '')::numeric, nullif(USERID, '')::int);
        get diagnostics n = row_count;
    elsif Action = 'DeleteIFS' then
        delete from Master_IFS m where m.IFS_ID = $2::int;
        get diagnostics n = row_count;
    end if;
    return query select n;
end
$$ language plpgsql;

-- The company's clients (every one for ALL, else the one with that unique client code) with their
-- details and the segments they are registered in.
drop function if exists ClientInfo;
create function ClientInfo(WhichCall varchar, AllClientOrUCC varchar, CompanyID varchar)
returns table ("Client Name" varchar, "UCC" varchar, "Internal ID" varchar, "Type" varchar, "Legal Status" varchar,
    "Registration Date" varchar, "Email" varchar, "PAN" varchar, "Segments" text) as $$
    select c.cnt_firstName, c.cnt_UCC, c.cnt_internalId, c.cnt_contactType, l.lgl_legalStatus,
        to_char(c.cnt_RegistrationDate, 'DD-MM-YYYY'), c.cnt_email, c.cnt_PAN,
        string_agg(x.crg_exchange || ' [' || coalesce(x.crg_tcode, '') || ']', ', ' order by x.crg_exchange)
    from tbl_master_contact c
    join tbl_master_contactExchange x on x.crg_cntId = c.cnt_internalId and x.crg_company = CompanyID
    left join tbl_master_legalstatus l on l.lgl_id = c.cnt_legalStatus
    where AllClientOrUCC = 'ALL' or c.cnt_UCC = AllClientOrUCC
    group by c.cnt_id, l.lgl_legalStatus
    order by c.cnt_firstName
$$ language sql;

insert into Master_IFS (IFS_Name, IFS_Code, IFS_DOInc, IFS_FaceValue, IFS_Currency, IFS_Units, IFS_FundInvested, IFS_CurrentValue, IFS_NAV) values
    ('Bharat Growth Fund', 'BGF01', '2019-04-01', 10, 1, 500000, 5000000, 6250000, 12.5),
    ('Global Income Fund', 'GIF02', '2021-09-15', 100, 2, 20000, 2000000, 2140000, 107);
