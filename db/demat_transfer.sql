-- Demat request entry (management/Cdsl_Demat_Transfer.aspx): the requests saved, the CDSL market
-- types the page reads, and the account and save procedures.

drop table if exists Trans_DematRequests cascade;
create table Trans_DematRequests (
    DematRequests_ID serial primary key,
    DematRequests_Segment varchar(4) not null,          -- NSDL or CDSL
    DematRequests_DPID varchar(8) not null,
    DematRequests_BenAccountNumber varchar(8) not null,
    DematRequests_TransactionType varchar(5),
    DematRequests_ISIN varchar(12) not null,
    DematRequests_Quantity numeric(18,3) not null,
    DematRequests_SlipNumber varchar(30),                -- Demat-<DRF number>
    DematRequests_SlipType int,
    DematRequests_NoOfCertificates int,
    DematRequests_DispatchDocID varchar(30),
    DematRequests_DispatchName varchar(100),
    DematRequests_DispatchDate timestamp,
    DematRequests_LockinStatus char(1),
    DematRequests_LockinCode varchar(10),
    DematRequests_LockinRemark varchar(100),
    DematRequests_LockinExpiryDate timestamp,
    DematRequests_CompanyID varchar(10),
    DematRequests_FinYear varchar(10),
    DematRequests_TransactionDate timestamp,
    DematRequests_ExecutionDate timestamp,
    DematRequests_EnteredBy varchar(20),
    DematRequests_EnteredDateTime timestamp default now()
);

drop table if exists Master_cdslMarketTypes cascade;
create table Master_cdslMarketTypes (
    cdslMarketTypes_ExchangeID varchar(8) not null,
    cdslMarketTypes_typeid varchar(5) not null,
    cdslMarketTypes_Description varchar(50) not null
);

-- The account's row: client id, holders, branch and the date of its last ledger entry in the DP's segment.
create or replace function Fetch_DetailsForAccountTransfer(dp varchar, dpId varchar, benaccno varchar)
returns table (clientid varchar, CdslClients_BenAccountNumber varchar, CdslClients_FirstHolderName varchar,
               CdslClients_SecondHolderName varchar, CdslClients_ThirdHolderName varchar,
               CdslClients_BranchID int, LastTransDate timestamp) as $$
    select c.cdslclients_boid, c.CdslClients_BenAccountNumber, c.CdslClients_FirstHolderName,
           c.CdslClients_SecondHolderName, c.CdslClients_ThirdHolderName, c.CdslClients_BranchID,
           (select max(l.AccountsLedger_TransactionDate) from Trans_AccountsLedger l
             join tbl_master_companyExchange x on x.exch_internalId::varchar = l.AccountsLedger_ExchangeSegmentID
            where x.exch_TMCode = dpId and l.AccountsLedger_SubAccountID = c.CdslClients_BenAccountNumber)
      from Master_CDSLClients c
     where dp = 'CDSL' and c.CDSLClients_DPID = dpId and c.CdslClients_BenAccountNumber = benaccno
    union all
    select (c.NsdlClients_DPID || c.NsdlClients_BenAccountID)::varchar, c.NsdlClients_BenAccountID, c.NsdlClients_BenFirstHolderName,
           c.NsdlClients_BenSecondHolderName, c.NsdlClients_BenThirdHolderName, c.NsdlClients_BranchID,
           (select max(l.AccountsLedger_TransactionDate) from Trans_AccountsLedger l
             join tbl_master_companyExchange x on x.exch_internalId::varchar = l.AccountsLedger_ExchangeSegmentID
            where x.exch_TMCode = dpId and l.AccountsLedger_SubAccountID = c.NsdlClients_BenAccountID)
      from Master_NsdlClients c
     where dp = 'NSDL' and c.NsdlClients_DPID = dpId and c.NsdlClients_BenAccountID = benaccno
$$ language sql;

-- One field of a Transaction element.
create or replace function DematTransfer_Field(t xml, name varchar) returns varchar as $$
    select nullif((xpath('/Transaction/' || name || '/text()', t))[1]::text, '')
$$ language sql;

-- Stores each Transaction element of the page's XML (dates as MM-dd-yyyy) as a demat request of the DP.
create or replace function Insert_DematTransfer(seg varchar, TransactionType varchar default null, SlipNo varchar default null,
                                                SlipType int default null, doc text default null)
returns table (rows_affected int) as $$
declare
    n int;
begin
    insert into Trans_DematRequests (DematRequests_Segment, DematRequests_DPID, DematRequests_BenAccountNumber,
        DematRequests_TransactionType, DematRequests_ISIN, DematRequests_Quantity, DematRequests_SlipNumber,
        DematRequests_SlipType, DematRequests_NoOfCertificates, DematRequests_DispatchDocID, DematRequests_DispatchName,
        DematRequests_DispatchDate, DematRequests_LockinStatus, DematRequests_LockinCode, DematRequests_LockinRemark,
        DematRequests_LockinExpiryDate, DematRequests_CompanyID, DematRequests_FinYear, DematRequests_TransactionDate,
        DematRequests_ExecutionDate, DematRequests_EnteredBy)
    select seg, DematTransfer_Field(t, 'DpId'), DematTransfer_Field(t, 'BenAccId'), DematTransfer_Field(t, 'TransactionType'), DematTransfer_Field(t, 'Isin'), DematTransfer_Field(t, 'Quantity')::numeric,
           DematTransfer_Field(t, 'SlipNo'), DematTransfer_Field(t, 'SlipType')::int, DematTransfer_Field(t, 'NoOfCertificate')::int, DematTransfer_Field(t, 'DispatchDocId'), DematTransfer_Field(t, 'DispatchName'),
           to_timestamp(DematTransfer_Field(t, 'DispatchDate'), 'MM-DD-YYYY'), DematTransfer_Field(t, 'LockinStatus'), DematTransfer_Field(t, 'LockinCode'), DematTransfer_Field(t, 'LockinRemark'),
           to_timestamp(DematTransfer_Field(t, 'LockinExpiryDate'), 'MM-DD-YYYY'), DematTransfer_Field(t, 'CompanyID'), DematTransfer_Field(t, 'FinYear'),
           to_timestamp(DematTransfer_Field(t, 'Transactiondate'), 'MM-DD-YYYY'), to_timestamp(DematTransfer_Field(t, 'ExecutionDate'), 'MM-DD-YYYY'), DematTransfer_Field(t, 'EnteredBy')
      from unnest(xpath('//Transaction', doc::xml)) t;
    get diagnostics n = row_count;
    return query select n;
end $$ language plpgsql;

-- Seed: the DP's dormancy limit, CDSL market types, and a dormant CDSL account with a ledger balance.
delete from Config_globalSettings where GlobalSettings_Name = 'GS_Dormancy' and GlobalSettings_segmentID = '20';
delete from Master_CDSLClients where CDSLClients_DPID = '12088800' and CdslClients_BenAccountNumber = '00000091';
delete from Trans_AccountsLedger where AccountsLedger_SubAccountID = '00000091';
insert into Config_globalSettings values ('GS_Dormancy', '20', '180');
insert into Master_cdslMarketTypes values ('11', '01', 'Normal'), ('11', '02', 'Auction'), ('12', '01', 'Rolling');
insert into Master_CDSLClients values
    ('12088800', '00000091', '1208880000000091', 'Kiran Rao', 'Latha Rao', 'Mohan Rao', 2, '11', 'N');
insert into Trans_AccountsLedger (AccountsLedger_MainAccountID, AccountsLedger_SubAccountID, AccountsLedger_TransactionDate,
    AccountsLedger_AmountDr, AccountsLedger_AmountCr, AccountsLedger_ExchangeSegmentID, AccountsLedger_CompanyID) values
    ('SYSTM00042', '00000091', '2026-01-20', 900.00, 0, '20', 'COR0000001'),
    ('SYSTM00042', '00000091', '2026-02-10', 0, 120.25, '20', 'COR0000001');
